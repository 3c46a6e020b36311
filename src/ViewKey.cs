/*
 * Pairs a View with its name trimmed and upper-cased, so lookups by name ignore surrounding spaces
 * and letter case.
 */
using PelvoLix.Zaldezo;


internal sealed class ViewKey
{
        string viewName;
        View view;
        public ViewKey(string objName, View objView)
        {
                viewName = objName.Trim().ToUpper();
                view = objView;
        }

        public string GetName()
        {
                return viewName;
        }

        public View GetView()
        {
                return view;
        }
}
