// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class TCPChat // SKELETON
{
    public class MyPacket // SKELETON
    {
        public dynamic blue; // SKELETON
        public dynamic depth; // SKELETON
        public dynamic duration; // SKELETON
        public dynamic fadeType; // SKELETON
        public dynamic font; // SKELETON
        public dynamic green; // SKELETON
        public dynamic image; // SKELETON
        public dynamic justify; // SKELETON
        public dynamic layer; // SKELETON
        public dynamic name; // SKELETON
        public int offset; // SKELETON
        public dynamic offsetEnable; // SKELETON
        public float offsetX; // SKELETON
        public float offsetY; // SKELETON
        public dynamic parentIndex; // SKELETON
        public dynamic parentObject; // SKELETON
        public dynamic red; // SKELETON
        public dynamic rotation; // SKELETON
        public dynamic size; // SKELETON
        public dynamic text; // SKELETON
        public dynamic video; // SKELETON
        public int x; // SKELETON
        public int y; // SKELETON
        public dynamic z; // SKELETON
    }
}
