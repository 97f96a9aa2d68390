/*
 * Fetches the update-check JSON and turns it into an AppUpdateVersion. Every failure, whether no
 * response, unparsable text or the wrong shape, comes back as null rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Script.Serialization;

namespace WebFlashHub
{
    public class API
    {
        public async static Task<AppUpdateVersion> GetAppUpdateVersion()
        {
            var data = await GetData<object>(URL.CHECK_UPDATE_VERSION);
            if (data == null)
                return null;
            try
            {
                // JavaScriptSerializer yields a Dictionary<string, object> for a JSON object. An
                // array or a scalar fails this cast, and a missing "version" or "link_update" key
                // throws; both cases land in the catch.
                Dictionary<string, object> dict = (Dictionary<string, object>)data;
                AppUpdateVersion updateVersion = new AppUpdateVersion
                {
                    version = dict["version"].ToString(), link_update = dict["link_update"].ToString(),
                };
                return updateVersion;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns default(T) when the request fails, or when the body is empty or not valid JSON.
        /// </summary>
        private async static Task<T> GetData<T>(string url)
        {
            string data = await HttpHelper.GetAsync(url);
            if (string.IsNullOrEmpty(data))
                return default(T);
            Console.WriteLine("-> get data: " + url + " --> " + data);
            try
            {
                return new JavaScriptSerializer().Deserialize<T>(data);
            }
            catch
            {
                return default(T);
            }
        }
    }
}
