// Stand-in for the Unity engine: Quaternion (real maths; Euler order Z, then X, then Y; degrees).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Quaternion
    {
        private const float kEpsilon = 0.000001f;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        // Euler angles in degrees, each in [0, 360).
        public Vector3 eulerAngles
        {
            // This stub only has a getter; in Unity eulerAngles can also be set, which replaces
            // the rotation with the one Euler gives for the value.
            get { return ToEulerDegrees(this); }
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float x = rotation.x * 2f;
            float y = rotation.y * 2f;
            float z = rotation.z * 2f;
            float xx = rotation.x * x;
            float yy = rotation.y * y;
            float zz = rotation.z * z;
            float xy = rotation.x * y;
            float xz = rotation.x * z;
            float yz = rotation.y * z;
            float wx = rotation.w * x;
            float wy = rotation.w * y;
            float wz = rotation.w * z;
            Vector3 res;
            res.x = (1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z;
            res.y = (xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z;
            res.z = (xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z;
            return res;
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float mag = axis.magnitude;
            if (mag < 0.000001f) return identity;
            double half = angle * Mathf.Deg2Rad * 0.5;
            float s = (float)Math.Sin(half) / mag;
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        // Rotates z degrees about z, then x degrees about x, then y degrees about y.
        public static Quaternion Euler(float x, float y, float z)
        {
            return AxisQuat(y, 1) * AxisQuat(x, 0) * AxisQuat(z, 2);
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        // A rotation whose z axis is forward and whose y axis lies as near upwards as it can.
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            float mag = forward.magnitude;
            // A zero forward gives identity with no message here; Unity also returns identity but
            // logs that the look rotation viewing vector is zero.
            if (mag < 0.00001f) return identity;
            Vector3 z = forward / mag;
            Vector3 xAxis = Vector3.Cross(upwards, z);
            float xMag = xAxis.magnitude;
            if (xMag < 0.00001f)
            {
                // forward and upwards are parallel: turn the z axis onto forward by the shortest way.
                return FromToRotation(Vector3.forward, z);
            }
            xAxis /= xMag;
            Vector3 yAxis = Vector3.Cross(z, xAxis);
            return FromMatrix(
                xAxis.x, yAxis.x, z.x,
                xAxis.y, yAxis.y, z.y,
                xAxis.z, yAxis.z, z.z);
        }

        // The rotation that turns fromDirection onto toDirection (Moller-Hughes, as Unity does it).
        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 from = Vector3.Normalize(fromDirection);
            Vector3 to = Vector3.Normalize(toDirection);
            Vector3 v = Vector3.Cross(from, to);
            float e = Vector3.Dot(from, to);
            float f = Math.Abs(e);
            float m00, m01, m02, m10, m11, m12, m20, m21, m22;
            if (f > 1f - kEpsilon)
            {
                // from and to are almost parallel (or opposite): reflect through the axis most nearly orthogonal to from.
                Vector3 ax = new Vector3(Math.Abs(from.x), Math.Abs(from.y), Math.Abs(from.z));
                Vector3 xv;
                if (ax.x < ax.y)
                    xv = ax.x < ax.z ? new Vector3(1f, 0f, 0f) : new Vector3(0f, 0f, 1f);
                else
                    xv = ax.y < ax.z ? new Vector3(0f, 1f, 0f) : new Vector3(0f, 0f, 1f);
                Vector3 u = xv - from;
                Vector3 w2 = xv - to;
                float c1 = 2f / Vector3.Dot(u, u);
                float c2 = 2f / Vector3.Dot(w2, w2);
                float c3 = c1 * c2 * Vector3.Dot(u, w2);
                float[,] m = new float[3, 3];
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                        m[i, j] = -c1 * u[i] * u[j] - c2 * w2[i] * w2[j] + c3 * w2[i] * u[j];
                    m[i, i] += 1f;
                }
                m00 = m[0, 0]; m01 = m[0, 1]; m02 = m[0, 2];
                m10 = m[1, 0]; m11 = m[1, 1]; m12 = m[1, 2];
                m20 = m[2, 0]; m21 = m[2, 1]; m22 = m[2, 2];
            }
            else
            {
                float h = 1f / (1f + e);
                float hvx = h * v.x;
                float hvz = h * v.z;
                float hvxy = hvx * v.y;
                float hvxz = hvx * v.z;
                float hvyz = hvz * v.y;
                m00 = e + hvx * v.x; m01 = hvxy - v.z; m02 = hvxz + v.y;
                m10 = hvxy + v.z; m11 = e + h * v.y * v.y; m12 = hvyz - v.x;
                m20 = hvxz - v.y; m21 = hvyz + v.x; m22 = e + hvz * v.z;
            }
            return FromMatrix(m00, m01, m02, m10, m11, m12, m20, m21, m22);
        }

        private static Quaternion AxisQuat(float degrees, int axis)
        {
            double half = degrees * (Math.PI / 180.0) * 0.5;
            float s = (float)Math.Sin(half);
            float c = (float)Math.Cos(half);
            switch (axis)
            {
                case 0: return new Quaternion(s, 0f, 0f, c);
                case 1: return new Quaternion(0f, s, 0f, c);
                default: return new Quaternion(0f, 0f, s, c);
            }
        }

        private static Quaternion Normalized(Quaternion q)
        {
            double mag = Math.Sqrt((double)q.x * q.x + (double)q.y * q.y + (double)q.z * q.z + (double)q.w * q.w);
            if (mag < Mathf.Epsilon) return identity;
            return new Quaternion((float)(q.x / mag), (float)(q.y / mag), (float)(q.z / mag), (float)(q.w / mag));
        }

        // The rotation with the given rotation matrix (rows m0*, m1*, m2*).
        private static Quaternion FromMatrix(float m00, float m01, float m02, float m10, float m11, float m12, float m20, float m21, float m22)
        {
            double[,] m = { { m00, m01, m02 }, { m10, m11, m12 }, { m20, m21, m22 } };
            double trace = m00 + m11 + m22;
            double[] q = new double[4];
            if (trace > 0.0)
            {
                double root = Math.Sqrt(trace + 1.0);
                q[3] = 0.5 * root;
                root = 0.5 / root;
                q[0] = (m[2, 1] - m[1, 2]) * root;
                q[1] = (m[0, 2] - m[2, 0]) * root;
                q[2] = (m[1, 0] - m[0, 1]) * root;
            }
            else
            {
                int[] next = { 1, 2, 0 };
                int i = 0;
                if (m[1, 1] > m[0, 0]) i = 1;
                if (m[2, 2] > m[i, i]) i = 2;
                int j = next[i];
                int k = next[j];
                double root = Math.Sqrt(m[i, i] - m[j, j] - m[k, k] + 1.0);
                q[i] = 0.5 * root;
                root = 0.5 / root;
                q[3] = (m[k, j] - m[j, k]) * root;
                q[j] = (m[j, i] + m[i, j]) * root;
                q[k] = (m[k, i] + m[i, k]) * root;
            }
            return Normalized(new Quaternion((float)q[0], (float)q[1], (float)q[2], (float)q[3]));
        }

        private static Vector3 ToEulerDegrees(Quaternion q)
        {
            double x = q.x, y = q.y, z = q.z, w = q.w;
            double norm = x * x + y * y + z * z + w * w;
            double s = norm > 0.0 ? 2.0 / norm : 0.0;
            // Rotation matrix entries (R = Ry * Rx * Rz).
            double m00 = 1.0 - s * (y * y + z * z);
            double m01 = s * (x * y - w * z);
            double m02 = s * (x * z + w * y);
            double m10 = s * (x * y + w * z);
            double m11 = 1.0 - s * (x * x + z * z);
            double m12 = s * (y * z - w * x);
            double m22 = 1.0 - s * (x * x + y * y);

            double sinX = Math.Max(-1.0, Math.Min(1.0, -m12));
            double ex, ey, ez;
            if (Math.Abs(sinX) < 0.9999995)
            {
                ex = Math.Asin(sinX);
                ey = Math.Atan2(m02, m22);
                ez = Math.Atan2(m10, m11);
            }
            else
            {
                // Gimbal lock: x is +-90 degrees, put all of the remaining turn into y.
                ex = sinX > 0 ? Math.PI / 2 : -Math.PI / 2;
                ez = 0.0;
                ey = sinX > 0 ? Math.Atan2(m01, m00) : Math.Atan2(-m01, m00);
            }
            const double rad2deg = 180.0 / Math.PI;
            return new Vector3(MakePositive(ex * rad2deg), MakePositive(ey * rad2deg), MakePositive(ez * rad2deg));
        }

        private static float MakePositive(double degrees)
        {
            const double negativeFlip = -0.0001 * (180.0 / Math.PI);
            const double positiveFlip = 360.0 + negativeFlip;
            if (degrees < negativeFlip) degrees += 360.0;
            else if (degrees > positiveFlip) degrees -= 360.0;
            return (float)degrees;
        }
    }
}
