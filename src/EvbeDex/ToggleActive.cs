using UnityEngine;

namespace EvbeDex
{
    /// <summary>
    ///  Simple solution to toggle GameObjects by key. CHese objects can be easly listed in inspector panel.
    /// </summary>
    public class ToggleActive : MonoBehaviour
    {
        public GameObject[] objects;
        public KeyCode key = KeyCode.T;

        private void Update()
        {
            if (Input.GetKeyDown(key))
            {
                foreach (var obj in objects)
                {
                    // Each object flips its own state, so objects that start in different states
                    // stay opposite to each other.
                    obj.SetActive(!obj.activeSelf);
                }
            }
        }
    }

}
