/*
 * Moves a CharacterController every frame from the Vertical and Horizontal input axes, along the
 * object's own forward and right directions, at m_moveSpeed units per second.
 */
using UnityEngine; 

namespace AQUAS {

    public class AQUAS_Walk : MonoBehaviour
    {
        public CharacterController m_controller;
        
        public float m_moveSpeed = 10.0f;

        void Start()
        {
            // If no controller was assigned in the inspector, one on the same object is used; if
            // neither exists, Update does nothing.
            if (m_controller == null)
                m_controller = GetComponent<CharacterController>();
        }

        void Update()
        {
            if (m_controller != null && m_controller.enabled)
            {
                var forward = Input.GetAxis("Vertical") * transform.TransformDirection(Vector3.forward) * m_moveSpeed;
                // Scaling by Time.deltaTime keeps speed frame-rate independent, e.g. full input at
                // speed 10 over a 0.02 s frame moves 0.2 units.
                m_controller.Move(forward * Time.deltaTime);

                var right = Input.GetAxis("Horizontal") * transform.TransformDirection(Vector3.right) * m_moveSpeed;
                m_controller.Move(right * Time.deltaTime);

                m_controller.SimpleMove(Physics.gravity); //simulate gravity when in air
            }
        }
    }
}
