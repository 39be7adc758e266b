// Stand-in for XNA Game Studio 3.1, not the framework: Matrix (row vectors, right-handed; System.Numerics does the arithmetic).
using System;
using S = System.Numerics;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Matrix
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

        public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
            float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14; M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34; M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }
        internal Matrix(S.Matrix4x4 m) : this(m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24,
            m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44) { }
        internal S.Matrix4x4 Num => new S.Matrix4x4(M11, M12, M13, M14, M21, M22, M23, M24,
            M31, M32, M33, M34, M41, M42, M43, M44);

        public static Matrix Identity => new Matrix(S.Matrix4x4.Identity);
        /// <summary>
        /// These direction vectors are read-only here, while XNA's Matrix also lets them be set,
        /// which writes three entries of a row (Forward stores the negated value in the third row).
        /// </summary>
        public Vector3 Right => new Vector3(M11, M12, M13);
        public Vector3 Left => -Right;
        public Vector3 Up => new Vector3(M21, M22, M23);
        public Vector3 Down => -Up;
        public Vector3 Backward => new Vector3(M31, M32, M33);
        public Vector3 Forward => -Backward;

        public static Matrix CreateTranslation(Vector3 position) => new Matrix(S.Matrix4x4.CreateTranslation(position.Num));
        public static Matrix CreateTranslation(float x, float y, float z) => new Matrix(S.Matrix4x4.CreateTranslation(x, y, z));
        public static Matrix CreateScale(float scale) => new Matrix(S.Matrix4x4.CreateScale(scale));
        public static Matrix CreateRotationX(float radians) => new Matrix(S.Matrix4x4.CreateRotationX(radians));
        public static Matrix CreateRotationY(float radians) => new Matrix(S.Matrix4x4.CreateRotationY(radians));
        public static Matrix CreateFromQuaternion(Quaternion q) => new Matrix(S.Matrix4x4.CreateFromQuaternion(q.Num));
        public static Matrix CreateFromYawPitchRoll(float yaw, float pitch, float roll) =>
            new Matrix(S.Matrix4x4.CreateFromYawPitchRoll(yaw, pitch, roll));
        public static Matrix CreateReflection(Plane value) => new Matrix(S.Matrix4x4.CreateReflection(value.Num));
        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector) =>
            new Matrix(S.Matrix4x4.CreateLookAt(cameraPosition.Num, cameraTarget.Num, cameraUpVector.Num));
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance) =>
            new Matrix(S.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance));
        public static Matrix Invert(Matrix m) { S.Matrix4x4.Invert(m.Num, out var r); return new Matrix(r); }
        public static Matrix Transpose(Matrix m) => new Matrix(S.Matrix4x4.Transpose(m.Num));

        public static Matrix operator *(Matrix a, Matrix b) => new Matrix(a.Num * b.Num);
    }
}
