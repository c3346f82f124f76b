/*
 * Loads a sequence of acts from an XML text resource using XmlSerializer. The root element is
 * Script, and each Act element becomes an Act object with its Background, Title and Line
 * attributes.
 */
using UnityEngine;
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

[Obfuscation(ApplyToMembers = false)]
public class Script
{
    private ScriptInXML m_scriptInXML;
    
    protected void LoadFromXML(TextAsset textAsset)
    {
        MemoryStream stream = new MemoryStream(textAsset.bytes);
        TextReader reader = new StreamReader(stream);
        XmlSerializer deserializer = new XmlSerializer(typeof(ScriptInXML));
        m_scriptInXML = (ScriptInXML)deserializer.Deserialize(reader);
        reader.Close();reader.Dispose();
        stream.Close();stream.Dispose();
    }
    
    /// <summary>
    /// Looks up the TextAsset under Resources by the given path and deserializes it. Returns true
    /// only when at least one Act was read.
    /// </summary>
    public bool Load(String strScriptTextAsset)
    {
        TextAsset textAsset = (TextAsset)Resources.Load(strScriptTextAsset, typeof(TextAsset));
        
        LoadFromXML(textAsset);
        
        return ( m_scriptInXML.Acts.Length > 0 );
    } //  Load(...)
    
    /// <summary>
    /// Returns the array held by the loaded script, not a copy.
    /// </summary>
    public ScriptInXML.Act[] LoadedActs()
    {
        return m_scriptInXML.Acts;
    }    
    
    [XmlRoot("Script")]
    public class ScriptInXML
    {
        private Act[] m_allActs;
        
        /// <summary>
        /// The acts start as an empty array, so Acts is not null before any Act element is read.
        /// </summary>
        public ScriptInXML()
        {
            m_allActs = new Act[0];
        }
        
        [XmlElement("Act")]  
        public Act[] Acts 
        {  
            get { return m_allActs; } set { m_allActs = value; }  
        }        
        
        public class Act
        {
            [XmlAttribute("Background")]
            public String m_strBackground;
            [XmlAttribute("Title")]
            public String m_strTitle;
            [XmlAttribute("Line")]
            public String m_strLine;
            
            public String Background { get { return m_strBackground; } }
            
            public String Title { get { return m_strTitle; } }
            
            public String Line { get { return m_strLine; } }
            
            public bool IsValid()  
            {
                //  Always True.
                return true;
            }
        }
    }
}
