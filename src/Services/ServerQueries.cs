/*
 * Fetches the latest version document with an HTTP GET to the VersionUrl app setting, reads the
 * whole body as UTF-8 and deserializes it into Models.Version.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using EltaNia.Models;

namespace EltaNia.Services
{
    class ServerQueries
    {
        #region INSTANCE MEMBER VARIABLES
        #endregion
        #region METHODS
        #region QUERIES

        // version.php
        public static Models.Version GetVersion()
        {
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["VersionUrl"]);
            httpWebRequest.Method = "GET";
            string jsonResponse;
            // Network and HTTP errors throw out of GetResponse; runUpdate catches and prints them.
            using (Stream stream = httpWebRequest.GetResponse().GetResponseStream())
            {
                jsonResponse = new StreamReader(stream, System.Text.Encoding.UTF8).ReadToEnd();
            }

            return JsonConvert.DeserializeObject<Models.Version>(jsonResponse);
        } 
        #endregion
        #endregion
    }
}
