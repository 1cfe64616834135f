/*
 * Holds statistics reporting settings read from a configuration element, and posts action events
 * to a configured URL. OnLoadStatisticsConfig must run first, because it fills the API key, URL,
 * service name and enable flag that SendData reads. SendData builds a POST request from a
 * timestamp, a small random key, the action type and flattened metadata, signs some of these
 * fields with a SHA-1 hash that includes the API key, and sends it as a coroutine.
 */
using System;
using System.Collections;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Cyterix;

namespace Cyterix
{
    public class StatisticsService : Singleton<StatisticsService>
    {
        private string mApiKey;       
        private string mUrl;        
        private string mService;  
        private bool mEnable;

        public string ApiKey
        {
            get
            {
                return mApiKey;
            }
        }

        public string Url
        {
            get
            {
                return mUrl;
            }
 
        }

        public Boolean Enable
        {
            get
            {
                return mEnable;
            }
  
        }

        public string Service
        {
            get
            {
                return mService;
            }
        }

        public void OnLoadStatisticsConfig(SecurityElement configNode)
        {
            // Only an element tagged Statistics is read. Unknown child tags are ignored, and a
            // missing child leaves its field unchanged, which is null at first.
            if (configNode.Tag == "Statistics")
            {
                foreach (SecurityElement statisticsNode in configNode.Children)
                {
                    if (statisticsNode.Tag == "ApiKey")
                    {
       
                        this.mApiKey = statisticsNode.Text;
                       
                    }

                    else if (statisticsNode.Tag == "Url")
                    {
                        this.mUrl = statisticsNode.Text;
                    }

                    else if (statisticsNode.Tag == "Enable")
                    {
                        // Only the exact text "true" enables sending; "True", "1" or an empty
                        // value all disable it.
                        if (statisticsNode.Text=="true")
                        {
                            this.mEnable = true;
                        }

                        else
                        {
                            this.mEnable = false;
                        }
                       
                    }

                    else if (statisticsNode.Tag == "Service")
                    {
                   
                        this.mService = statisticsNode.Text;
                    }


                    // Every child is logged, unrecognised tags included, but the API key's value
                    // is masked as ***.
                    CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Normal, statisticsNode.Tag + ":" + (statisticsNode.Tag == "ApiKey" ? "***" : statisticsNode.Text));

                }
                
            }
        }

        public void SendData(string action_type,Hashtable meta_data)
        {
            // Nothing is built or sent while disabled, which is also the state before any config
            // has set Enable.
            if (!this.mEnable)
            {
                CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Normal, "enable is false won't send data to server");
                return;
            }

            DateTime now = CyterixUtils.GetUtcNow();

            Random ra = new Random();
            // Each Next(0, 9) yields 0 to 8, so the key falls in 0 to 144; for draws 3, 4 and 2 it
            // is 3*4 + 2*10 = 32.
            int key = ra.Next(0, 9) * ra.Next(0, 9) + ra.Next(0, 9) * 10;

            CyterixNetwork network = new CyterixNetwork(mUrl);
            network.IsUseDefaultRootUrl = false;
            network.SendType = CyterixNetwork.WebSendType.Post;
            network.AddField("service", mService);
            network.AddField("auth_stamp", now);
            network.AddField("auth_key", key);
            network.AddField("action_type", action_type);

            // Flattens the metadata into key=value pairs, each followed by a pipe, in the table's
            // enumeration order: {a:1, b:2} gives "a=1|b=2|". An empty table gives an empty string
            // and a null table throws.
            string meta = "";
            foreach (DictionaryEntry entry in meta_data)
            {
                meta += (entry.Key + "=" + entry.Value + "|");
            }

            network.AddField("meta_data", meta);


            // The signed text covers the API key, service, random key and action type in this
            // fixed order; the timestamp and metadata are sent but are not part of it.
            string text = "api_key=" + this.mApiKey + "&service=" + this.mService + "&auth_key=" + key + "&action_type=" + action_type;



            Byte[] bt = System.Text.Encoding.Default.GetBytes(text);

           
            SHA1 sha1 = new SHA1CryptoServiceProvider();
            byte[] bt2 = sha1.ComputeHash(bt);
            // BitConverter gives dash-separated uppercase hex pairs, so removing the dashes and
            // lowercasing yields 40 lowercase hex characters.
            string authSignature = BitConverter.ToString(bt2).Replace("-", "").ToLower();
                    

            network.AddField("auth_signature", authSignature);
            // The send runs as a coroutine on the ResourceGroupService instance, so this method
            // returns before the request completes.
            InstanceService<ResourceGroupService>.Instance.StartCoroutine(network.SendData());
 

        }
    }
}
