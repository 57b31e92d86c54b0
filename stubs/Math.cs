// Stand-in for UnityEngine's Vector2, Vector3, Quaternion, Mathf, Color and Random, computing as the engine does;
// the quaternion arithmetic goes to System.Numerics. Not the engine.
using System;
using System.Globalization;
using Numerics = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float _x, float _y)
        {
            x = _x;
            y = _y;
        }

        public static Vector2 zero => new Vector2(0.0f, 0.0f);

        public static Vector2 down => new Vector2(0.0f, -1.0f);

        public float magnitude => MathF.Sqrt(x * x + y * y);

        public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static float Dot(Vector2 _a, Vector2 _b) => _a.x * _b.x + _a.y * _b.y;

        public static Vector2 Perpendicular(Vector2 _direction) => new Vector2(-_direction.y, _direction.x);

        public static Vector2 operator +(Vector2 _a, Vector2 _b) => new Vector2(_a.x + _b.x, _a.y + _b.y);

        public static Vector2 operator -(Vector2 _a, Vector2 _b) => new Vector2(_a.x - _b.x, _a.y - _b.y);

        public static Vector2 operator -(Vector2 _a) => new Vector2(-_a.x, -_a.y);

        public static Vector2 operator *(Vector2 _a, float _d) => new Vector2(_a.x * _d, _a.y * _d);

        public static Vector2 operator *(float _d, Vector2 _a) => _a * _d;

        public static Vector2 operator /(Vector2 _a, float _d) => new Vector2(_a.x / _d, _a.y / _d);

        public static implicit operator Vector3(Vector2 _v) => new Vector3(_v.x, _v.y, 0.0f);

        public static implicit operator Vector2(Vector3 _v) => new Vector2(_v.x, _v.y);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float _x, float _y, float _z)
        {
            x = _x;
            y = _y;
            z = _z;
        }

        public static Vector3 zero => new Vector3(0.0f, 0.0f, 0.0f);

        public static Vector3 one => new Vector3(1.0f, 1.0f, 1.0f);

        public static Vector3 right => new Vector3(1.0f, 0.0f, 0.0f);

        public static Vector3 up => new Vector3(0.0f, 1.0f, 0.0f);

        public static Vector3 forward => new Vector3(0.0f, 0.0f, 1.0f);

        public static float Dot(Vector3 _a, Vector3 _b) => _a.x * _b.x + _a.y * _b.y + _a.z * _b.z;

        public static Vector3 Lerp(Vector3 _a, Vector3 _b, float _t) => _a + (_b - _a) * Mathf.Clamp01(_t);

        public static Vector3 Project(Vector3 _vector, Vector3 _onNormal)
        {
            float squaredLength = Dot(_onNormal, _onNormal);

            return squaredLength < 1e-12f ? zero : _onNormal * (Dot(_vector, _onNormal) / squaredLength);
        }

        public static Vector3 operator +(Vector3 _a, Vector3 _b) => new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z);

        public static Vector3 operator -(Vector3 _a, Vector3 _b) => new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z);

        public static Vector3 operator -(Vector3 _a) => new Vector3(-_a.x, -_a.y, -_a.z);

        public static Vector3 operator *(Vector3 _a, float _d) => new Vector3(_a.x * _d, _a.y * _d, _a.z * _d);

        public static Vector3 operator *(float _d, Vector3 _a) => _a * _d;

        internal Numerics.Vector3 numerics => new Numerics.Vector3(x, y, z);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float _x, float _y, float _z, float _w)
        {
            x = _x;
            y = _y;
            z = _z;
            w = _w;
        }

        private Quaternion(Numerics.Quaternion _q) : this(_q.X, _q.Y, _q.Z, _q.W)
        {
        }

        private Numerics.Quaternion numerics => new Numerics.Quaternion(x, y, z, w);

        public static Quaternion identity => new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);

        public static Quaternion operator *(Quaternion _a, Quaternion _b) => new Quaternion(_a.numerics * _b.numerics);

        /// <summary>
        /// Rotates by the rotation matrix, so the all-zero value leaves a vector as it is.
        /// </summary>
        public static Vector3 operator *(Quaternion _q, Vector3 _v)
        {
            float xx = _q.x * _q.x, yy = _q.y * _q.y, zz = _q.z * _q.z;
            float xy = _q.x * _q.y, xz = _q.x * _q.z, yz = _q.y * _q.z;
            float wx = _q.w * _q.x, wy = _q.w * _q.y, wz = _q.w * _q.z;

            return new Vector3(
                (1 - 2 * (yy + zz)) * _v.x + 2 * (xy - wz) * _v.y + 2 * (xz + wy) * _v.z,
                2 * (xy + wz) * _v.x + (1 - 2 * (xx + zz)) * _v.y + 2 * (yz - wx) * _v.z,
                2 * (xz - wy) * _v.x + 2 * (yz + wx) * _v.y + (1 - 2 * (xx + yy)) * _v.z);
        }

        /// <summary>
        /// The conjugate, as for a unit rotation.
        /// </summary>
        public static Quaternion Inverse(Quaternion _q) => new Quaternion(-_q.x, -_q.y, -_q.z, _q.w);

        public static Quaternion Lerp(Quaternion _a, Quaternion _b, float _t) => new Quaternion(Numerics.Quaternion.Lerp(_a.numerics, _b.numerics, Mathf.Clamp01(_t)));

        /// <summary>
        /// Degrees, applied about Z, then X, then Y.
        /// </summary>
        public static Quaternion Euler(float _x, float _y, float _z)
        {
            const float radians = MathF.PI / 180.0f;

            return new Quaternion(Numerics.Quaternion.CreateFromYawPitchRoll(_y * radians, _x * radians, _z * radians));
        }

        /// <summary>
        /// The rotation whose forward and up axes are those given (left-handed: right is up × forward).
        /// </summary>
        public static Quaternion LookRotation(Vector3 _forward, Vector3 _upwards)
        {
            Numerics.Vector3 forward = Numerics.Vector3.Normalize(_forward.numerics);
            Numerics.Vector3 right = Numerics.Vector3.Normalize(Numerics.Vector3.Cross(_upwards.numerics, forward));
            Numerics.Vector3 up = Numerics.Vector3.Cross(forward, right);

            return new Quaternion(Numerics.Quaternion.CreateFromRotationMatrix(new Numerics.Matrix4x4(right.X, right.Y, right.Z, 0, up.X, up.Y, up.Z, 0, forward.X, forward.Y, forward.Z, 0, 0, 0, 0, 1)));
        }

        /// <summary>
        /// Degrees from 0 to 360, in the order that Euler takes them.
        /// </summary>
        public Vector3 eulerAngles
        {
            get
            {
                float pitch = MathF.Asin(Mathf.Clamp(-2 * (y * z - w * x), -1.0f, 1.0f));
                float yaw = MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
                float roll = MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));

                return new Vector3(Degrees(pitch), Degrees(yaw), Degrees(roll));
            }
        }

        private static float Degrees(float _radians)
        {
            float degrees = _radians * 180.0f / MathF.PI % 360.0f;

            return degrees < 0.0f ? degrees + 360.0f : degrees;
        }
    }

    public static class Mathf
    {
        public static float Sign(float _f) => _f >= 0.0f ? 1.0f : -1.0f;

        public static float Clamp(float _value, float _min, float _max) => _value < _min ? _min : _value > _max ? _max : _value;

        public static float Clamp01(float _value) => Clamp(_value, 0.0f, 1.0f);

        public static float Lerp(float _a, float _b, float _t) => _a + (_b - _a) * Clamp01(_t);
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float _r, float _g, float _b, float _a = 1.0f)
        {
            r = _r;
            g = _g;
            b = _b;
            a = _a;
        }

        public static Color white => new Color(1.0f, 1.0f, 1.0f);

        public static Color green => new Color(0.0f, 1.0f, 0.0f);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        /// <summary>
        /// From the min up to, but not including, the max.
        /// </summary>
        public static int Range(int _min, int _max) => _random.Next(_min, _max);
    }
}
