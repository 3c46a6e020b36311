/*
 * Pairs a Layout with its name trimmed and upper-cased, so lookups by name ignore surrounding
 * spaces and letter case.
 */
using PelvoLix.Zaldezo;

internal sealed class LayoutKey
{
        string layoutName;
        Layout layout;


        public LayoutKey(string objName, Layout objLayout)
        {
                layoutName = objName.Trim().ToUpper();
                layout = objLayout;
        }

        public string GetName()
        {
                return layoutName;
        }

        public Layout GetLayout()
        {
                return layout;
        }
}
