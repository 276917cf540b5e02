/*
 * Shares a drawing package through a web viewer service: CreateSimpleShare gets an access token,
 * opens an upload session, zips and uploads a prepared folder, then polls until the session
 * reaches a final status and returns the session's progress URL. Every failure, including
 * exceptions from the HTTP calls, ends as null. The static constructor picks the endpoint pair
 * once per process, switching to the staging pair when WSUtils reports the staging server.
 * UploadFile deletes the source folder and the temp zip folder, so a prepared folder can be shared
 * once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Threading;


using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Windows.Sync
{
    public class SimpleShareWorkerUtil
    {
        static string sessionTokenUrl;
        static string uploadUrl;
        static string userAgentValue = "AutoCAD Desktop Application";
        /// <summary>
        /// Name of the temp zip and of the uploaded viewerFile part.
        /// </summary>
        static string zipPackageName = "dwgpackage.zip";

        static SimpleShareWorkerUtil()
        {
            sessionTokenUrl =  "https://developer.api.autodesk.com/simple-share/v1/viewer/session";
            uploadUrl = "https://developer.api.autodesk.com/simple-share/v1/viewer/upload";

            if (WSUtils.GetServer() == WSUtils.Server.Staging)
            {
                sessionTokenUrl = "https://developer-stg.api.autodesk.com/simple-share/v1/viewer/session";
                uploadUrl = "https://developer-stg.api.autodesk.com/simple-share/v1/viewer/upload";
            }
        }

        /// <summary>
        /// fullpath is the folder to upload and is deleted along the way; sourceDwgFilepath only
        /// supplies the parentFile name, and a path ending in a separator yields an empty name and
        /// null.
        /// </summary>
        public static string CreateSimpleShare(string fullpath, string sourceDwgFilepath)
        {
            string sourceDwgFilename = Path.GetFileName(sourceDwgFilepath);

            if (string.IsNullOrEmpty(sourceDwgFilename))
            {
                return null;
            }

            if (string.IsNullOrEmpty(fullpath))
            {
                return null;
            }

            // An empty token ends here before any request to the share service.
            string authen = WSUtils.GetO2tk("data:write data:create");
            if (string.IsNullOrEmpty(authen))
            {
                return null;
            }

            try
            {
                // retrieve upload session token and url
                SimpleShareResponse ssResp = GetUploadSessionToken(authen);

                if (ssResp == null)
                {
                    return null;
                }

                // upload file
                if (!UploadFile(ssResp.id, sourceDwgFilename, fullpath, authen))
                {
                    return null;
                }

                // check upload status until complete
                int uploadStatus = 0;
                // Repeats until a success or error status, or -1 when the status request fails;
                // any other status waits 10 seconds, blocking the calling thread.
                while (true)
                {
                    uploadStatus = getStatus(ssResp.s3CheckSessionUrl);
                    if (uploadStatus == -1 ||
                        uploadStatus == (int) UploadSessionStatus.WIPSESSION_STATUS_SUCCESS ||
                        uploadStatus == (int) UploadSessionStatus.WIPSESSION_STATUS_ERROR_DB ||
                        uploadStatus == (int) UploadSessionStatus.WIPSESSION_STATUS_ERROR_ZIP)
                    {
                        break;
                    }

                    Thread.Sleep(10000);
                }

                if (uploadStatus != (int) UploadSessionStatus.WIPSESSION_STATUS_SUCCESS)
                {
                    return null;
                }

                return ssResp.uploadProgressUrl;

            }
            catch (Exception)
            {
            }

            // Reached only after an exception was caught and discarded above.
            return null;
        }

        // retrieve upload session token and url
        internal static SimpleShareResponse GetUploadSessionToken (string authen)
        {
            // POSTs an empty body with the bearer token and reads the session id and URLs from the
            // JSON reply; HttpWebRequest throws WebException on error statuses, which
            // CreateSimpleShare catches.
            var serializer = new DataContractJsonSerializer(typeof(SimpleShareResponse));

            SimpleShareResponse ssResp = null;

            UriBuilder uriBuilder = new UriBuilder(sessionTokenUrl);

            var request = WebRequest.Create(uriBuilder.Uri) as HttpWebRequest;
            request.Method = "POST";
            request.ContentLength = 0;
            request.UserAgent = userAgentValue;
            request.Headers["Authorization"] = "Bearer " + authen;

            // send request
            using (var response = request.GetResponse() as HttpWebResponse)
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    using (var responseStream = response.GetResponseStream())
                    {
                        ssResp = serializer.ReadObject(responseStream) as SimpleShareResponse;
                    }
                }
            }

            return ssResp;
        }

        // upload file
        internal static bool UploadFile(string sessionid, string sourceDwgFilename, string fullPath, string authen)
        {
            // ZipFile.CreateFromDirectory throws if the zip already exists, so the recursive
            // temp-folder delete after the request keeps the next call working.
            string currentTempPath = CloudAPI.GetTempFolder();
            string zipFullPath = Path.Combine(currentTempPath, zipPackageName);
            Directory.CreateDirectory(currentTempPath);

            // zip it
            ZipFile.CreateFromDirectory(fullPath, zipFullPath);

            // delete temp fullPath
            ForceDeleteDirectory(fullPath);

            HttpResponseMessage response = null;
            using (var client = new HttpClient())
            {
                using (var formData = new MultipartFormDataContent("----Boundary----"))
                {
                    using (var zip = new StreamContent(File.OpenRead(zipFullPath)))
                    {
                        string value = string.Format("form-data; name=\"viewerFile\"; filename=\"{0}\"", zipPackageName);
                        zip.Headers.Add("Content-Disposition", value);
                        zip.Headers.Add("Content-Type", "application/x-zip-compressed");
                        formData.Add(zip);

                        using (var parentFile = new StringContent(sourceDwgFilename))
                        {
                            string v = string.Format("form-data; name=\"parentFile\"");
                            parentFile.Headers.Add("Content-Disposition", v);
                            // Dropping StringContent's default text type leaves only the
                            // disposition header describing the field.
                            parentFile.Headers.Remove("Content-Type");
                            formData.Add(parentFile);

                            using (var uploadSessionTokenId = new StringContent(sessionid))
                            {
                                string w = string.Format("form-data; name=\"uploadSessionTokenId\"");
                                uploadSessionTokenId.Headers.Add("Content-Disposition", w);
                                uploadSessionTokenId.Headers.Remove("Content-Type");
                                formData.Add(uploadSessionTokenId);

                                using (var requestMessage = new HttpRequestMessage())
                                {
                                    requestMessage.Method = System.Net.Http.HttpMethod.Post;
                                    requestMessage.Content = formData;
                                    requestMessage.RequestUri = new Uri(uploadUrl);
                                    requestMessage.Headers.UserAgent.TryParseAdd(userAgentValue);
                                    requestMessage.Headers.Add("Authorization", "Bearer " + authen);
                                    // Blocks on Result; only the status code is read after the
                                    // using blocks dispose the request content.
                                    response = client.SendAsync(requestMessage).Result;
                                }
                            }
                        }
                    }
                }
            }

            bool bResult = true;
            // Runs whether or not the upload succeeded.
            Directory.Delete(currentTempPath, true);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                bResult = false;
            }

            return bResult;
        }

        // query upload progress status
        internal static int getStatus(string url)
        {
            // Sends no Authorization header; any non-OK reply returns -1, which CreateSimpleShare
            // treats as final.
            using (var client = new HttpClient())
            {
                using (var requestMessage = new HttpRequestMessage())
                {
                    requestMessage.Method = System.Net.Http.HttpMethod.Get;
                    requestMessage.RequestUri = new Uri(url);
                    requestMessage.Headers.UserAgent.TryParseAdd(userAgentValue);

                    using (var response = client.SendAsync(requestMessage).Result)
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            var serializer = new DataContractJsonSerializer(typeof(SimpleShareResponse));
                            using (var responseStream = response.Content.ReadAsStreamAsync().Result)
                            {
                                SimpleShareResponse ssResp = serializer.ReadObject(responseStream) as SimpleShareResponse;
                                return ssResp.status;
                            }
                        }
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Resets the folder and every entry under it to Normal first, because a recursive delete
        /// fails on read-only entries.
        /// </summary>
        internal static void ForceDeleteDirectory(string path)
        {
            var directory = new DirectoryInfo(path) { Attributes = FileAttributes.Normal };

            foreach (var info in directory.GetFileSystemInfos("*", SearchOption.AllDirectories))
            {
                info.Attributes = FileAttributes.Normal;
            }

            directory.Delete(true);
        }
    }
}
