/*
 * A MonoBehaviour with a class-wide counter and a per-instance integer.
 */
namespace EvbeDex
{
  using UnityEngine;
  using UnityEngine.Assertions;

  public class MeasurePoint : MonoBehaviour
  {
    private static int nextNumber = 0;
    private int number;
  }
}
