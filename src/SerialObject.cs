/*
 * Serializable snapshot of one placed object: its Resources name, an extra info string, and its
 * position and rotation. The position and rotation are copied into plain float fields of nested
 * [Serializable] classes so the whole object can be written by the save code. The getters rebuild
 * Unity values from those fields.
 */
using System;
using UnityEngine;

[Serializable]
public class SerialObject
{
    string objectPath;
    string extendedInfo;
    SerialVector position;
    SerialQuaternion rotation;
    public string objectType;

    public SerialObject(GameObject obj, string nameObject, string extendedString = null)
    {
        // SaveLocation always passes a string, using an empty one when there is no extra info. The
        // null default only applies to other callers.
        extendedInfo = extendedString;
        position = new SerialVector(obj.transform.position);
        rotation = new SerialQuaternion(obj.transform.rotation);
        objectPath = nameObject;
    }

    public string getExtendedInfo() { return extendedInfo; }
    public string GetObjectPath() { return objectPath; }
    public Vector3 GetPosition() { return position.GetPosition(); }
    public Quaternion GetRotation() { return rotation.GetRotation(); }

    [Serializable]
    public class SerialColor
    {
        /// <summary>
        /// The readonly fields are set once in the constructor; the color is stored as four floats.
        /// </summary>
        readonly float R;
        readonly float G;
        readonly float B;
        readonly float A;

        public SerialColor(Color color)
        {
            R = color.r;
            G = color.g;
            B = color.b;
            A = color.a;
        }

        public Color GetColor()
        {
            return new Color(R, G, B, A);
        }
    }

    [Serializable]
    public class SerialVector
    {
        float X;
        float Y;
        float Z;

        public SerialVector(Vector3 pos)
        {
            X = pos.x;
            Y = pos.y;
            Z = pos.z;
        }

        public Vector3 GetPosition()
        {
            return new Vector3(X, Y, Z);
        }
    }

    [Serializable]
    public class SerialQuaternion
    {
        float W;
        float X;
        float Y;
        float Z;

        public SerialQuaternion(Quaternion qua)
        {
            W = qua.w;
            X = qua.x;
            Y = qua.y;
            Z = qua.z;
        }

        public Quaternion GetRotation()
        {
            // The fields are stored in W, X, Y, Z order, while Quaternion's constructor takes x,
            // y, z, w. Each component still returns to its own slot.
            return new Quaternion(X, Y, Z, W);
        }
    }
}
