/*
 * Serializable types for a time-zone response: a status, a message and a list of zones, each with
 * country, zone name, GMT offset and timestamp.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TimeZoneResponseZone
{
    public String countryCode;
    public String countryName;
    public String zoneName;
    public int gmtOffset;
    public double timestamp;
}


[Serializable]
public class TimeZoneResponse
{
    public String status;
    public String message;

    public List<TimeZoneResponseZone> zones;
}
