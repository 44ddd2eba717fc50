using System.Diagnostics;
using UnityEngine;

namespace EvbeDex
{
    // Common utility class which can be used to validate that components
    // are properly configured in the Unity inspector. This class defines
    // common operations which can be performed when attributes are found
    // to be misconfigured. This class exists separate from the attributes
    // themselves to allow the attribute classes to use reflection to verify
    // that the expected attributes are present without importing UnityEditor
    // code into the runtime.
    public static class ComponentValidation
    {
        // Disable the component on which the attribute is defined. This is appropriate
        // for non-fatal issues and allows the component to be re-enabled later if the
        // root issue is fixed.
        //
        // This function returns true if the component was disabled and the caller
        // should return immediately.
        public static bool DisableIfNull(MonoBehaviour component, UnityEngine.Object attributeValue, string attributeName)
        {
            // Unity's overloaded equality treats destroyed objects as null, as well as unassigned
            // ones.
            if (attributeValue == null)
            {
                UnityEngine.Debug.LogFormat("Attribute \"{0}\" on \"{1}\" is null - disabling component", attributeName, component);
                component.enabled = false;
                // The component stays disabled until something sets enabled again. Callers should
                // return at once on true.
                return true;
            }
            return false;
        }

        // Hook for stricter validation of misconfigured components. It currently
        // performs no check.
        //
        // This function has the ConditionalAttribute and will not be compiled into
        // the shipping client if UNITY_ASSERTIONS is undefined.
        [Conditional("UNITY_ASSERTIONS")]
        public static void FailIfNull(MonoBehaviour component, UnityEngine.Object attributeValue, string attributeName)
        {
        }
    }
}
