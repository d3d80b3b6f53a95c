/*
 * Holds a wrapper ad's own tracking data and the address of the ad it points to. initWithXml reads
 * these fields from the wrapper's document. getActualAd then fetches that address and returns the
 * first Ad element of the reply, which ADPixel parses in place of the wrapper.
 */
using System.Collections.Generic;
using System.Xml;

namespace WelneRix.elleria
{
    class ADPixelWrapper
    {
        public string vastAdTagUri;
        public List<string> impressions;
        public string error;
        public ADPixelCreative creative;

        public void initWithXml(XmlNode node)
        {
            if (node.SelectSingleNode("//VASTAdTagURI") != null)
            {
                vastAdTagUri = node.SelectSingleNode("//VASTAdTagURI").InnerText;
            }
            if (node.SelectSingleNode("//Error") != null)
            {
                error = node.SelectSingleNode("//Error").InnerText;
            }

            impressions = new List<string>();
            XmlNodeList impressionNodes = node.SelectNodes("//Impression");
            foreach (XmlNode impressionNode in impressionNodes)
            {
                impressions.Add(impressionNode.InnerText);
            }

            creative = new ADPixelCreative();
            node = node.SelectNodes("//Creative")[0];

            if (node != null)
            {
                creative.initWithXml(node);
            }
        }

        public XmlNode getActualAd()
        {
            if (vastAdTagUri != null)
            {
                // Blocks until the reply arrives; null is returned when there is no address, the
                // reply is missing, empty or not OK, or it holds no Ad. Reply text that is not
                // valid XML makes LoadXml throw to the caller.
                HttpResponse response = HttpRequest.DoGet(vastAdTagUri);
                if (response != null && !string.IsNullOrEmpty(response.Content)
                    && response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    // Keeps the parser from loading external resources that the reply refers to.
                    xmlDocument.XmlResolver = null;
                    xmlDocument.LoadXml(response.Content);
                    XmlNode ad = xmlDocument.SelectSingleNode("//Ad");
                    if (ad != null)
                    {
                        return ad;
                    }
                }
            }
            return null;
        }
    }
}
