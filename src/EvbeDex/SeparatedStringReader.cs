/*
 * Reads zero-terminated UTF-8 strings in turn from a byte array, moving an index forward. Because
 * this is a struct, copying it also copies its position.
 */
namespace EvbeDex
{
  using UnityEngine;

  public struct SeparatedStringReader
  {
    byte[] bytes;
    int index;

    public SeparatedStringReader(byte[] bytes, int startingIndex = 0)
    {
      this.bytes = bytes;
      this.index = startingIndex;
    }

    public bool HasNext()
    {
      return (this.index != this.bytes.Length);
    }

    public string GetNext()
    {
      int begin = index;
      // Example: the bytes 'a',0,'b' yield "a" and then "b". The final string needs no terminator.
      while (index != bytes.Length && bytes[index] != 0)
      {
        ++index;
      }
      string output = System.Text.Encoding.UTF8.GetString(bytes, begin, index - begin);
      if (index != bytes.Length)
      {
        ++index;
      }
      return output;
    }
  }
}
