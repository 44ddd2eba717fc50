/*
 * Each frame, writes a counter into template slot 0 of the sibling LocalizedText, either as an int
 * or as a string.
 */
namespace EvbeDex
{
  using UnityEngine;

  public class TextTemplateDemo : MonoBehaviour
  {
    private int number;
    public bool useIntegerArgument = true;

    private void Update()
    {
      var localized = GetComponent<LocalizedText>();
      // Increments once every 60 frames. The unchanged value written on the other frames is caught
      // by SetTemplateArgument and skips reformatting.
      if (Time.frameCount % 60 == 0)
      {
        number++;
      }

      if (useIntegerArgument)
      {
        localized.SetTemplateArgument(0, number);
      }
      else
      {
        localized.SetTemplateArgument(0, number.ToString());
      }
    }
  }
}
