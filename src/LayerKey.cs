/*
 * Pairs a Layer with its name trimmed and upper-cased, so lookups by name ignore surrounding
 * spaces and letter case.
 */
using PelvoLix.Zaldezo;

internal sealed class LayerKey
{
        string layerName;
        Layer layer;


        public LayerKey(string objName, Layer objLayer)
        {
                layerName = objName.Trim().ToUpper();
                layer = objLayer;
        }

        public string GetName()
        {
                return layerName;
        }

        public Layer GetLayer()
        {
                return layer;
        }
}
