/*
 * Takes pictures with a camera reached over HTTP under the /osc/ path on a configured host, and
 * returns the URL of the resulting file. The command camera.takePicture is posted to
 * commands/execute, the command id is read from the reply, and GetFilename polls commands/status
 * until a reply holds results.fileUrl. TakePicture runs both steps; TakePicture1 and TakePicture2
 * split them so a caller can hold the execute response in between. Every request goes through
 * GetClient, which builds a client carrying the stored user name and password. GetThetaURL and
 * GetClient read the fields at request time, so property changes apply to later calls.
 */
using Microsoft.VisualBasic;


using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace TordaNo
{
    public class theta
    {
        /// <summary>
        /// Sent as the network credential user name by GetClient.
        /// </summary>
        private string pthetaID;
        private string pthetaPASSWORD;
        private string pTHETA_IP;
        public theta(string ttID, string tPWD, string tIP)
        {
            pthetaID = "<THETA_ID>";
            pthetaPASSWORD = "<THETA_PASSWORD>";
            pTHETA_IP = "192.168.254.129";
            // The arguments are stored without checks, so null or empty values go straight into
            // the URLs and credentials.
            pthetaID = ttID;
            pthetaPASSWORD = tPWD;
            pTHETA_IP = tIP;
        }

        public string UserName
        {
            get
            {
                return pthetaID;
            }

            set
            {
                pthetaID = value;
            }
        }

        public string UserPassword
        {
            get
            {
                return pthetaPASSWORD;
            }

            set
            {
                pthetaPASSWORD = value;
            }
        }

        public string UserIP
        {
            get
            {
                return pTHETA_IP;
            }

            set
            {
                pTHETA_IP = value;
            }
        }

        /// <summary>
        /// Returns the file URL reported by the camera, or "" when the execute call or the polling
        /// fails. The request body serializes to {"name":"camera.takePicture"}.
        /// </summary>
        public async Task<string> TakePicture()
        {
            string rtn;
            string url = GetThetaURL() + "commands/execute";
            string _takingPictureid = String.Empty;
            var body = new Dictionary<string, string>();
            body.Add("name", "camera.takePicture");
            // FW4用
            ServicePointManager.Expect100Continue = false; // add by 11.Nov
            var client = GetClient();
            var data = new StringContent(
                JsonConvert.SerializeObject(body),
                Encoding.UTF8, "application/json");

            var response = client.PostAsync(url, data).Result;
            var result = await response.Content.ReadAsStringAsync();
            dynamic decoded = JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
            if ((decoded != null) && response.StatusCode == HttpStatusCode.OK)
            {
                // The command id is taken only when the body parses and the status is 200;
                // otherwise it stays empty and GetFilename returns an empty name.
                _takingPictureid = decoded["id"].ToString();
            }
            else
            {
                // Logs the raw reply body to debug output when the status is not 200 or the body
                // does not parse.
                Debug.Print(response.Content.ReadAsStringAsync().Result);
            }

            rtn = await GetFilename(_takingPictureid);

            return rtn;
        }

        /// <summary>
        /// Sends the same execute command as TakePicture but returns the raw response unread; pass
        /// it to TakePicture2 to get the file URL.
        /// </summary>
        public async Task<HttpResponseMessage> TakePicture1()
        {
            HttpResponseMessage rtn = null;

            string url = GetThetaURL() + "commands/execute";
            var body = new Dictionary<string, string>();
            body.Add("name", "camera.takePicture");
            // FW4用
            ServicePointManager.Expect100Continue = false; // add by 11.Nov
            var client = GetClient();
            var data = new StringContent(
                JsonConvert.SerializeObject(body),
                Encoding.UTF8, "application/json");

            rtn = client.PostAsync(url, data).Result;

            return rtn;
        }

        /// <summary>
        /// Finishes a capture started by TakePicture1, with the same rules as TakePicture: the id
        /// is used only on a 200 reply that parses, else "" is returned.
        /// </summary>
        public async Task<string> TakePicture2(HttpResponseMessage Response)
        {
            string rtn;

            string _takingPictureid = String.Empty;

            var result = await Response.Content.ReadAsStringAsync();
            dynamic decoded = JsonConvert.DeserializeObject(await Response.Content.ReadAsStringAsync());
            if ((decoded != null) && Response.StatusCode == HttpStatusCode.OK)
            {
                _takingPictureid = decoded["id"].ToString();
            }
            else
            {
                Debug.Print(Response.Content.ReadAsStringAsync().Result);
            }

            rtn = await GetFilename(_takingPictureid);

            return rtn;
        }


        string GetThetaURL()
        {
            return "http://" + pTHETA_IP + "/osc/";
        }

        /// <summary>
        /// Returns results.fileUrl from the status reply, or "" when commandID is null or empty, a
        /// status call fails, or the command reports "error".
        /// </summary>
        public async Task<string> GetFilename(string commandID)
        {
            string rtn = "";

            bool cont = !string.IsNullOrEmpty(commandID);
            HttpClient client = GetClient();
            string checkStatusBody = "{'id':'" + commandID + "'}";

            // Polls with no delay, no attempt limit and no timeout; the loop ends when the status
            // response contains results.fileUrl, the status call fails, or the command reports
            // the error state. An empty command id skips polling.
            while (cont)
            {
                var response = client.PostAsync(GetThetaURL() + "commands/status",
                    new StringContent(checkStatusBody, Encoding.UTF8, "application/json"));

                var result = await response.Result.Content.ReadAsStringAsync();
                dynamic decoded = JsonConvert.DeserializeObject(result);

                // The fileUrl check runs first, so a reply carrying a URL ends the loop with that
                // URL. A reply such as {"state":"inProgress"} matches neither branch, and the loop
                // posts again.
                if (decoded != null && decoded["results"] != null && decoded["results"]["fileUrl"] != null)
                {
                    rtn = decoded["results"]["fileUrl"].ToString();
                    cont = false;
                }
                else if (!response.Result.IsSuccessStatusCode
                    || (decoded != null && decoded["state"] != null && decoded["state"].ToString() == "error"))
                {
                    Debug.Print(result);
                    cont = false;
                }
            }

            return rtn;
        }

        /// <summary>
        /// Posts the serialized dictionary to any command path under /osc/ and returns the parsed
        /// reply body whatever the status code.
        /// </summary>
        async Task<object> PostCommand(string command, Dictionary<string, string> content)
        {
            var client = GetClient();
            var url = GetThetaURL() + command;
            var data = new StringContent(
                JsonConvert.SerializeObject(content),
                Encoding.UTF8, "application/json");
            var response = await client.PostAsync(url, data);
            var result = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject(result);
        }

        /// <summary>
        /// Each call builds a new handler and client, so every request gets its own client with the
        /// current credentials and an empty domain.
        /// </summary>
        HttpClient GetClient()
        {
            var handler = new HttpClientHandler()
            {
                Credentials = new NetworkCredential(pthetaID, pthetaPASSWORD, ""),
            };

            // HttpClient を作る
            var client = new HttpClient(handler);
            return client;
        }

        /// <summary>
        /// The url is used as given, such as a fileUrl from GetFilename, without the /osc/ prefix.
        /// The status code is not inspected; the stream is whatever body came back.
        /// </summary>
        public Stream GetPicture(string url)
        {
            // 通信失敗時例外をThrow
            var client = GetClient();

            // Responseを返す
            var response = client.GetAsync(url).Result;
            return response.Content.ReadAsStreamAsync().Result;
        }
    }
}
