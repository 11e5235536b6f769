/*
 * Serializable asset holding event tables: one sheet per area, each listing events with an ID,
 * text, love-point reward and the inclusive player-level range in which the event may be picked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using System;
[CreateAssetMenu(fileName = "sheets List", menuName = "Sheet List")]
public class Entity_EventList : ScriptableObject 
{
    [SerializeField]
    public List<Sheet> sheets = new List<Sheet>();

    [Serializable]
    public class Sheet 
    {
        public string name = string.Empty;
        public List<Param> list = new List<Param>();
    }

    [Serializable]
    public class Param
    {
        public int eventID = 0;
        public string info;
        public int lovePoint = 0;
        public int LvMin = 0;
        public int LvMax = 0;
    }
}
