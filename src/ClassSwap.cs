/*
 * Holds plain data objects. CPData keeps unit data and category profile lists that XML
 * serialization includes, plus three more CPUnitData lists that XML skips and the Unity inspector
 * hides. CPCategoryProfile pairs a name, sort order, icon ID and CPPanelType. IAPExtraInfo, marked
 * Serializable, carries an ID with a hidden flag and a discount value.
 */
using UnityEngine;
using System;


public class CPData {

    public System.Collections.Generic.List<CPUnitData> cpUnitData = new System.Collections.Generic.List<CPUnitData>();
    public System.Collections.Generic.List<CPCategoryProfile> cpCategoryProfiles = new System.Collections.Generic.List<CPCategoryProfile>();

    /// <summary>
    /// After XML deserialization these three lists start empty, because their initializers run but
    /// XML never fills them.
    /// </summary>
    [UnityEngine.HideInInspector]
    [System.Xml.Serialization.XmlIgnoreAttribute]
    public System.Collections.Generic.List<CPUnitData> bottomIcons = new System.Collections.Generic.List<CPUnitData>();
	[System.Xml.Serialization.XmlIgnoreAttribute]
	[UnityEngine.HideInInspector]
	public System.Collections.Generic.List<CPUnitData> panelLandscapeBanners = new System.Collections.Generic.List<CPUnitData>();
    [System.Xml.Serialization.XmlIgnoreAttribute]
	[UnityEngine.HideInInspector]
	public System.Collections.Generic.List<CPUnitData> panelProtraitBanners = new System.Collections.Generic.List<CPUnitData>();

}
public class CPCategoryProfile {

	public string name;
	public int order;
	public string iconID;
	public CPPanelType type;

}

[System.Serializable]
public class IAPExtraInfo
{
    public string ID;
    public bool b_hidden;
    public float f_discount;
}
