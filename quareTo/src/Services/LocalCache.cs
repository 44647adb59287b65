using System.Threading.Tasks;
using Xamarin.Forms;

namespace quareTo.Services
{
    /// <summary>
    /// Small values kept across runs in Application.Current.Properties; every change is saved.
    /// </summary>
    public static class LocalCache
    {
        public static object Get(string key)
        {
            return Application.Current.Properties.TryGetValue(key, out var value) ? value : null;
        }

        public static void Add(string key, object value)
        {
            Application.Current.Properties[key] = value;
            _ = Application.Current.SavePropertiesAsync();
        }

        public static async Task AddAsync(string key, object value)
        {
            Application.Current.Properties[key] = value;
            await Application.Current.SavePropertiesAsync();
        }

        public static async Task RemoveAsync(string key)
        {
            Application.Current.Properties.Remove(key);
            await Application.Current.SavePropertiesAsync();
        }
    }
}
