// Stand-in for the engine's LayerMask (UnityEngine): layer bits and the layer names the host defines.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] layerNames = CreateBuiltinNames();

        private static string[] CreateBuiltinNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        // Host: names a layer (0..31), as the project's tag manager would.
        public static void DefineLayer(int layer, string layerName)
        {
            if (layer < 0 || layer > 31)
            {
                throw new System.ArgumentOutOfRangeException("layer", "Layer must be 0..31");
            }
            layerNames[layer] = string.IsNullOrEmpty(layerName) ? null : layerName;
        }

        // -1 when no layer has that name.
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++)
            {
                if (layerNames[i] != null && layerNames[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        // The bits of the named layers; unknown names add nothing.
        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null)
            {
                throw new System.ArgumentNullException("layerNames");
            }
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
