using System;

using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// A shader variant to warm up at start: the shader, its pass and its keywords.
/// </summary>
[Serializable]
public sealed class PalazzoShaderVariant {
    public Shader shader;
    public PassType passType;
    public string[] keywords = new string[0];

    public ShaderVariantCollection.ShaderVariant AsUnityVariant() {
        return new ShaderVariantCollection.ShaderVariant(shader, passType, keywords);
    }
}
