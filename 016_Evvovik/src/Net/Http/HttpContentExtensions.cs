using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Evvovik.Net.Http
{
    public static class HttpContentExtensions
    {
        public static async Task<T> ReadAsJsonAsync<T>(this HttpContent content)
        {
            var json = await content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
