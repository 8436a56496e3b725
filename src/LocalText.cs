using System;
using System.Collections.Generic;
using System.Xml.Linq;


using Sce.PlayStation.Core;

namespace SamuraiBeatdown
{
    public class LocalText
	{
        private Dictionary<string, string> m_dictionary;
        private static string m_language = "E";
        public static string m_fontmapCharset;
       
        public static string GetLanguage()
        {
            return m_language;
        }
        public static void SetLanguage(string lang)
        {
            m_language = lang;
        }

        /// <summary>
        /// Loads /Application/Content/Lang/&lt;lang&gt;/Text.xml into a lookup keyed by each Text
        /// element's id. A repeated id makes Dictionary.Add throw, and a Text element with no id
        /// attribute fails on .Value. m_fontmapCharset is static, so the most recently constructed
        /// instance decides the charset for every reader.
        /// </summary>
        public LocalText(string lang)
        {
            // Set character set based on language
            if (lang != "J")
            {
                // Every language except "J" shares this Latin set.
                m_fontmapCharset = " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~ÀÁÂÃÄÅÈÉÊËÌÍÎÏÑÒÓÔÕÖÙÚÛÜÝàáâãäéèêëìíîïòóôõöùúûü";
            }
            // Japanese case
            else
            {
                // We need a reduced subset of the whole character set because Japanese has a lot of duplicate characters.
                m_fontmapCharset = " .0123456789:Xx~タップしてストコンボ：グドミポーズアパフェク"; // This is only the characters we actually use in the game.
            }
            
            //Load XML
            string filePath = "/Application/Content/Lang/" + lang + "/Text.xml";
            m_dictionary = new Dictionary<string, string>();
            
            XDocument document = XDocument.Load(filePath);
            
            foreach (XElement line in document.Descendants("Text"))
            {
                string id = line.Attribute ("id").Value;
                string text = line.Value; 
                m_dictionary.Add (id, text);
            }
        }

        /// <summary>
        /// An unknown key returns the marker "NOSTRING" instead of throwing, so a missing entry
        /// shows up on screen rather than crashing.
        /// </summary>
        public string this[string name]
        {
            get 
            {
                string text;
                if (!m_dictionary.TryGetValue (name, out text))
                {
                    text = "NOSTRING";
                }
                return text;
            }
        }
        
	}
    
}
