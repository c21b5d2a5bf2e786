/*
 * Holds a world object's image name, position, rotation, scale and depth as plain settable
 * properties without checks; the constructor sets nothing, so each keeps its default until
 * assigned.
 */
using UnityEngine;

namespace Zenletia.World
{
    public class WorldObjInfo
    {
        public string strObjImage
        {
            get;
            set;
        }

        public Vector3 vt3Pos
        {
            get;
            set;
        }

        public float fRot
        {
            get;
            set;
        }

        public float fScale
        {
            get;
            set;
        }

        public int iDepth
        {
            get;
            set;
        }

        public WorldObjInfo()
        { }
    }
}
