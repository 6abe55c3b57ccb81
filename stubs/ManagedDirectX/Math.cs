// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX): Vector3 and Matrix math in the D3D row-vector convention (v * M), over System.Numerics.
using System;
using Num = System.Numerics;

namespace Microsoft.DirectX {
	/// <summary>
	/// 3D vector, row vector as in Direct3D.
	/// </summary>
	public struct Vector3 {
		/// <summary>
		/// Same public X, Y, Z fields as Managed DirectX; arithmetic goes through System.Numerics,
		/// which uses the same row-vector layout.
		/// </summary>
		public float X, Y, Z;

		public Vector3(float valueX, float valueY, float valueZ) {
			X = valueX;
			Y = valueY;
			Z = valueZ;
		}

		public static Vector3 Empty {
			get { return new Vector3(0, 0, 0); }
		}

		internal Num.Vector3 ToNumerics() {
			return new Num.Vector3(X, Y, Z);
		}

		internal static Vector3 FromNumerics(Num.Vector3 v) {
			return new Vector3(v.X, v.Y, v.Z);
		}

		public float Length() {
			return ToNumerics().Length();
		}

		public float LengthSq() {
			return ToNumerics().LengthSquared();
		}

		public void Normalize() {
			this = Normalize(this);
		}

		/// <summary>
		/// A zero vector stays zero (like D3DX), it does not become NaN.
		/// </summary>
		public static Vector3 Normalize(Vector3 source) {
			float length = source.Length();
			if (length == 0)
				return source;
			return new Vector3(source.X / length, source.Y / length, source.Z / length);
		}

		public static float Dot(Vector3 left, Vector3 right) {
			return Num.Vector3.Dot(left.ToNumerics(), right.ToNumerics());
		}

		public static Vector3 Cross(Vector3 left, Vector3 right) {
			return FromNumerics(Num.Vector3.Cross(left.ToNumerics(), right.ToNumerics()));
		}

		public void TransformNormal(Matrix sourceMatrix) {
			this = TransformNormal(this, sourceMatrix);
		}

		/// <summary>
		/// v * M without the translation row.
		/// </summary>
		public static Vector3 TransformNormal(Vector3 source, Matrix sourceMatrix) {
			return FromNumerics(Num.Vector3.TransformNormal(source.ToNumerics(), sourceMatrix.ToNumerics()));
		}

		/// <summary>
		/// (x, y, z, 1) * M, divided by the resulting w.
		/// </summary>
		public static Vector3 TransformCoordinate(Vector3 source, Matrix sourceMatrix) {
			Num.Vector4 v = Num.Vector4.Transform(new Num.Vector4(source.X, source.Y, source.Z, 1), sourceMatrix.ToNumerics());
			if (v.W == 0)
				return new Vector3(v.X, v.Y, v.Z);
			return new Vector3(v.X / v.W, v.Y / v.W, v.Z / v.W);
		}

		public static Vector3 operator +(Vector3 left, Vector3 right) {
			return new Vector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
		}

		public static Vector3 operator -(Vector3 left, Vector3 right) {
			return new Vector3(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
		}

		public static Vector3 operator -(Vector3 vec) {
			return new Vector3(-vec.X, -vec.Y, -vec.Z);
		}

		public static Vector3 operator *(Vector3 left, float right) {
			return new Vector3(left.X * right, left.Y * right, left.Z * right);
		}

		public static Vector3 operator *(float left, Vector3 right) {
			return new Vector3(left * right.X, left * right.Y, left * right.Z);
		}
	}

	/// <summary>
	/// 4x4 matrix, same layout as System.Numerics.Matrix4x4 (translation in M41..M43).
	/// </summary>
	public struct Matrix {
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		internal Num.Matrix4x4 ToNumerics() {
			return new Num.Matrix4x4(M11, M12, M13, M14, M21, M22, M23, M24,
				M31, M32, M33, M34, M41, M42, M43, M44);
		}

		internal static Matrix FromNumerics(Num.Matrix4x4 m) {
			Matrix r;
			r.M11 = m.M11; r.M12 = m.M12; r.M13 = m.M13; r.M14 = m.M14;
			r.M21 = m.M21; r.M22 = m.M22; r.M23 = m.M23; r.M24 = m.M24;
			r.M31 = m.M31; r.M32 = m.M32; r.M33 = m.M33; r.M34 = m.M34;
			r.M41 = m.M41; r.M42 = m.M42; r.M43 = m.M43; r.M44 = m.M44;
			return r;
		}

		public static Matrix Identity {
			get { return FromNumerics(Num.Matrix4x4.Identity); }
		}

		public static Matrix Invert(Matrix source) {
			Num.Matrix4x4 result;
			Num.Matrix4x4.Invert(source.ToNumerics(), out result);
			return FromNumerics(result);
		}

		public static Matrix Scaling(float x, float y, float z) {
			return FromNumerics(Num.Matrix4x4.CreateScale(x, y, z));
		}

		public static Matrix Translation(float x, float y, float z) {
			return FromNumerics(Num.Matrix4x4.CreateTranslation(x, y, z));
		}

		public static Matrix Translation(Vector3 v) {
			return Translation(v.X, v.Y, v.Z);
		}

		public static Matrix RotationX(float angle) {
			return FromNumerics(Num.Matrix4x4.CreateRotationX(angle));
		}

		public static Matrix RotationY(float angle) {
			return FromNumerics(Num.Matrix4x4.CreateRotationY(angle));
		}

		/// <summary>
		/// Roll around Z, then pitch around X, then yaw around Y.
		/// </summary>
		public static Matrix RotationYawPitchRoll(float yaw, float pitch, float roll) {
			return FromNumerics(Num.Matrix4x4.CreateFromYawPitchRoll(yaw, pitch, roll));
		}

		/// <summary>
		/// Left-handed view matrix (D3DXMatrixLookAtLH).
		/// </summary>
		public static Matrix LookAtLH(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector) {
			Vector3 zAxis = Vector3.Normalize(cameraTarget - cameraPosition);
			Vector3 xAxis = Vector3.Normalize(Vector3.Cross(cameraUpVector, zAxis));
			Vector3 yAxis = Vector3.Cross(zAxis, xAxis);
			Matrix m = Identity;
			m.M11 = xAxis.X; m.M12 = yAxis.X; m.M13 = zAxis.X;
			m.M21 = xAxis.Y; m.M22 = yAxis.Y; m.M23 = zAxis.Y;
			m.M31 = xAxis.Z; m.M32 = yAxis.Z; m.M33 = zAxis.Z;
			m.M41 = -Vector3.Dot(xAxis, cameraPosition);
			m.M42 = -Vector3.Dot(yAxis, cameraPosition);
			m.M43 = -Vector3.Dot(zAxis, cameraPosition);
			return m;
		}

		/// <summary>
		/// Left-handed perspective projection (D3DXMatrixPerspectiveFovLH), z mapped to 0..1.
		/// </summary>
		public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane) {
			float yScale = (float)(1.0 / Math.Tan(fieldOfViewY / 2.0));
			Matrix m = new Matrix();
			m.M11 = yScale / aspectRatio;
			m.M22 = yScale;
			m.M33 = zfarPlane / (zfarPlane - znearPlane);
			m.M34 = 1;
			m.M43 = -znearPlane * zfarPlane / (zfarPlane - znearPlane);
			return m;
		}

		public static Matrix operator *(Matrix left, Matrix right) {
			return FromNumerics(Num.Matrix4x4.Multiply(left.ToNumerics(), right.ToNumerics()));
		}
	}

	/// <summary>
	/// Adjacency data stream; only the type is used.
	/// </summary>
	public class GraphicsStream {
	}
}
