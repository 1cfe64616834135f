/*
 * Declares an editor component with a UI and an XML node. Both properties return null, every void
 * method has an empty body, GetValue returns "" and CreateProperty returns null.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Reflection;

using Cyterix;

public class UIEditorComp : CyterixComponent
{
    /// <summary>
    /// Callers always get null here.
    /// </summary>
    public BaseUI UI { get { return null; } }
    public XmlNode XmlNode { get { return null; } }

    protected override void OnInit()
    {
        
    }

    private void SetUI()
    {

    }

    private void AddBoxCollider()
    {
        
    }

    private void OnUISizeChanged()
    {

    }

    public void SetXml(XmlNode node)
    {
        
    }

    public void RefreshProperty(PropertyInfo property, object value)
    {
        
    }

    private String GetValue(PropertyInfo property, object value)
    {
        return "";
    }

    private XmlElement CreateProperty(PropertyInfo property, object value)
    {
        return null;
    }

    private void AddProperty(PropertyInfo property, object value, XmlNode lastNode)
    {
        
    }
}
