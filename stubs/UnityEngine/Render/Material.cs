// Stand-in for the engine's Material (UnityEngine): named floats and colours, render queue, no shading.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();

        public Shader shader;
        public int renderQueue = 2000;

        private Material() : this((Shader)null)
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            floats = new Dictionary<int, float>(source.floats);
            colors = new Dictionary<int, Color>(source.colors);
        }

        /// <summary>
        /// Always reads and writes "_Color", whereas the engine uses the shader's main colour
        /// property, which a [MainColor] attribute can give another name.
        /// </summary>
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { floats[nameID] = value; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { float value; return floats.TryGetValue(nameID, out value) ? value : 0f; }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { colors[nameID] = value; }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { Color value; return colors.TryGetValue(nameID, out value) ? value : default(Color); }

        // Activating a pass for immediate drawing always succeeds; nothing is drawn.
        public bool SetPass(int pass)
        {
            return true;
        }
    }
}
