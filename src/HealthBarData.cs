using UnityEngine;

/// <summary>
/// The property block shared by all health bars and the shader property ids it sets. Init must run
/// before use.
/// </summary>
public sealed class HealthBarData {
    public struct ParameterIds {
        public int mainProgress;
    }

    public MaterialPropertyBlock properties;
    public ParameterIds parameterIds;

    public void Init() {
        properties = new MaterialPropertyBlock();
        parameterIds.mainProgress = Shader.PropertyToID("_MainProgress");
    }
}
