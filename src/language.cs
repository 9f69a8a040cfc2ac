/*
 * Looks up UI strings by key in an XML language file that is loaded lazily and again after
 * setLang, falling back to the standard file when another fails to load.
 */
using System;
using System.Xml;
using System.Windows;

namespace QuaroLor
{

    public class Language
    {
        XmlDocument doc;
        string langpath;
        bool standardLang;

        public Language(String xmlfile)
        {
            setLang(xmlfile);
            this.load();
        }

        public void setLang(String xmlfile)
        {
            this.langpath = App.APP_DIR + App.LANGUAGE_DIR + xmlfile;
            this.standardLang = xmlfile == App.LANGUAGE_FILE;
            // A null doc makes the next get load the newly chosen file.
            this.doc = null;
        }

        public String get(string key)
        {

            if (doc == null)
            {
                this.load();
            }

            XmlElement root = doc.DocumentElement;
            foreach (XmlNode node in root.ChildNodes)
            {
                // Scans the root's children in order; the first whose id text equals key supplies
                // its body text.
                if (node["id"] != null && node["id"].InnerText == key)
                {
                    return node["body"].InnerText;
                }
            }
            throw (new System.Exception("language key: " + key + " is not found"));
        }

        void load()
        {
            try
            {
                doc = new XmlDocument();
                doc.Load(this.langpath);
            }
            catch
            {
                // Failing on the standard file ends the fallback, so the recursive load below runs
                // at most once more.
                if (this.standardLang)
                    throw (new System.Exception("Couldn't load language file, make sure your language files are in the folder: language/, relative to your application"));

                MessageBox.Show("Couldn't load language file, try switching to standard language", "Warning");
                setLang(App.LANGUAGE_FILE);
                this.load();

            }
        }

    }

}
