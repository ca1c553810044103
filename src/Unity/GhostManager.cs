#pragma warning disable
using UnityEngine;
using System;
using Random=UnityEngine.Random;
using UnityEngine.Networking;

#if UNITY_2018_3_OR_NEWER
using UnityEngine.Events;
#endif

#if UNITY_EDITOR
using UnityEditor;
#endif

[System.Serializable]
public class GhostData_Serialized {
    public float t;
    public int index;
    public string ev;
    public string sync;

    public GhostData_Serialized() {}
    
    public GhostData ToData() {
        GhostData g = new GhostData {
            t = t,
            index = index
        };

        if (!string.IsNullOrEmpty(ev)) {
            g.ev = new GhostEvent().Deserialize(ev);
        }

        if (!string.IsNullOrEmpty(sync)) {
            g.sync = new GhostSync().Deserialize(sync);
        }

        return g;
    }
}

#region UNETWEAVER

namespace Unity {
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class GeneratedNetworkCode {
        public static GhostData_Serialized _ReadGhostData_Serialized_None(NetworkReader reader) {
            return new GhostData_Serialized {
                t       = reader.ReadSingle(), 
                index   = (int) reader.ReadPackedUInt32(),
                ev      = reader.ReadString(),
                sync    = reader.ReadString(),
            };
        }
        public static void _WriteGhostData_Serialized_None(NetworkWriter writer, GhostData_Serialized value) {
            writer.Write(value.t);
            writer.WritePackedUInt32((uint) value.index);
            writer.Write(value.ev ?? "");
            writer.Write(value.sync) ;
        }
    }
}

#endregion
