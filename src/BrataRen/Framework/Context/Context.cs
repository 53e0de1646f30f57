using System.Collections.Generic;
using System.Globalization;

namespace BrataRen.Framework.Context
{
    //
    //  Configuration values per service, set at start-up (see ContextInitializer).
    //
    public class Context
    {
        private static Context instance;

        private readonly Dictionary<string, Dictionary<string, object>> data = new Dictionary<string, Dictionary<string, object>>();

        public static Context GetInstance()
        {
            return instance ?? (instance = new Context());
        }

        public object GetData(string i_service, string i_key)
        {
            return ContainsData(i_service, i_key) ? data[i_service][i_key] : null;
        }

        public bool ContainsData(string i_service, string i_key)
        {
            return data.ContainsKey(i_service) && data[i_service].ContainsKey(i_key);
        }

        public void SetData(string i_service, string i_key, object i_value)
        {
            if (!data.ContainsKey(i_service))
            {
                data[i_service] = new Dictionary<string, object>();
            }
            data[i_service][i_key] = i_value;
        }
    }
}

namespace BrataRen.Framework.Context.AppContext
{
    public static class AppSettings
    {
        // The machine's culture in "de_DE" form, read on every call; the invariant culture (LANG=C)
        // reads as "en_US", as a device always has a locale.
        public static string CurrentLocale
        {
            get
            {
                string name = CultureInfo.CurrentCulture.Name;
                return name.Length == 0 ? "en_US" : name.Replace('-', '_');
            }
        }
    }
}
