// Stands in for the Unity engine's Matrix4x4 (column vectors, m[row, column]).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Matrix4x4 : IEquatable<Matrix4x4>
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3)
		{
			m00 = column0.x; m10 = column0.y; m20 = column0.z; m30 = column0.w;
			m01 = column1.x; m11 = column1.y; m21 = column1.z; m31 = column1.w;
			m02 = column2.x; m12 = column2.y; m22 = column2.z; m32 = column2.w;
			m03 = column3.x; m13 = column3.y; m23 = column3.z; m33 = column3.w;
		}

		public float this[int row, int column]
		{
			get { return this[row + column * 4]; }
			set { this[row + column * 4] = value; }
		}

		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
					case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
					case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
					case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
					case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
					case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
					case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		public static Matrix4x4 zero { get { return new Matrix4x4(); } }
		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m00 = 1f; m.m11 = 1f; m.m22 = 1f; m.m33 = 1f;
				return m;
			}
		}

		public Vector4 GetColumn(int index) { return new Vector4(this[0, index], this[1, index], this[2, index], this[3, index]); }

		public static Matrix4x4 Translate(Vector3 v)
		{
			Matrix4x4 m = identity;
			m.m03 = v.x; m.m13 = v.y; m.m23 = v.z;
			return m;
		}
		public static Matrix4x4 Scale(Vector3 v)
		{
			Matrix4x4 m = identity;
			m.m00 = v.x; m.m11 = v.y; m.m22 = v.z;
			return m;
		}
		public static Matrix4x4 Rotate(Quaternion q)
		{
			Vector3 r = q * Vector3.right, u = q * Vector3.up, f = q * Vector3.forward;
			Matrix4x4 m = identity;
			m.m00 = r.x; m.m10 = r.y; m.m20 = r.z;
			m.m01 = u.x; m.m11 = u.y; m.m21 = u.z;
			m.m02 = f.x; m.m12 = f.y; m.m22 = f.z;
			return m;
		}
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			return Translate(pos) * Rotate(q) * Scale(s);
		}

		public static Matrix4x4 Inverse(Matrix4x4 m)
		{
			float s0 = m.m00 * m.m11 - m.m10 * m.m01;
			float s1 = m.m00 * m.m12 - m.m10 * m.m02;
			float s2 = m.m00 * m.m13 - m.m10 * m.m03;
			float s3 = m.m01 * m.m12 - m.m11 * m.m02;
			float s4 = m.m01 * m.m13 - m.m11 * m.m03;
			float s5 = m.m02 * m.m13 - m.m12 * m.m03;
			float c5 = m.m22 * m.m33 - m.m32 * m.m23;
			float c4 = m.m21 * m.m33 - m.m31 * m.m23;
			float c3 = m.m21 * m.m32 - m.m31 * m.m22;
			float c2 = m.m20 * m.m33 - m.m30 * m.m23;
			float c1 = m.m20 * m.m32 - m.m30 * m.m22;
			float c0 = m.m20 * m.m31 - m.m30 * m.m21;
			float det = s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
			if (Math.Abs(det) < 1E-30f) return zero;
			float inv = 1f / det;
			Matrix4x4 r = new Matrix4x4();
			r.m00 = (m.m11 * c5 - m.m12 * c4 + m.m13 * c3) * inv;
			r.m01 = (-m.m01 * c5 + m.m02 * c4 - m.m03 * c3) * inv;
			r.m02 = (m.m31 * s5 - m.m32 * s4 + m.m33 * s3) * inv;
			r.m03 = (-m.m21 * s5 + m.m22 * s4 - m.m23 * s3) * inv;
			r.m10 = (-m.m10 * c5 + m.m12 * c2 - m.m13 * c1) * inv;
			r.m11 = (m.m00 * c5 - m.m02 * c2 + m.m03 * c1) * inv;
			r.m12 = (-m.m30 * s5 + m.m32 * s2 - m.m33 * s1) * inv;
			r.m13 = (m.m20 * s5 - m.m22 * s2 + m.m23 * s1) * inv;
			r.m20 = (m.m10 * c4 - m.m11 * c2 + m.m13 * c0) * inv;
			r.m21 = (-m.m00 * c4 + m.m01 * c2 - m.m03 * c0) * inv;
			r.m22 = (m.m30 * s4 - m.m31 * s2 + m.m33 * s0) * inv;
			r.m23 = (-m.m20 * s4 + m.m21 * s2 - m.m23 * s0) * inv;
			r.m30 = (-m.m10 * c3 + m.m11 * c1 - m.m12 * c0) * inv;
			r.m31 = (m.m00 * c3 - m.m01 * c1 + m.m02 * c0) * inv;
			r.m32 = (-m.m30 * s3 + m.m31 * s1 - m.m32 * s0) * inv;
			r.m33 = (m.m20 * s3 - m.m21 * s1 + m.m22 * s0) * inv;
			return r;
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 r = new Matrix4x4();
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					float s = 0f;
					for (int k = 0; k < 4; k++) s += a[i, k] * b[k, j];
					r[i, j] = s;
				}
			}
			return r;
		}
		public static Vector4 operator *(Matrix4x4 m, Vector4 v)
		{
			return new Vector4(
				m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03 * v.w,
				m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13 * v.w,
				m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23 * v.w,
				m.m30 * v.x + m.m31 * v.y + m.m32 * v.z + m.m33 * v.w);
		}
		public static bool operator ==(Matrix4x4 a, Matrix4x4 b)
		{
			for (int i = 0; i < 16; i++) if (a[i] != b[i]) return false;
			return true;
		}
		public static bool operator !=(Matrix4x4 a, Matrix4x4 b) { return !(a == b); }

		public bool Equals(Matrix4x4 other) { return this == other; }
		public override bool Equals(object other) { return other is Matrix4x4 && this == (Matrix4x4)other; }
		public override int GetHashCode() { return GetColumn(0).GetHashCode() ^ (GetColumn(1).GetHashCode() << 2) ^ (GetColumn(2).GetHashCode() >> 2) ^ (GetColumn(3).GetHashCode() >> 1); }
		public override string ToString()
		{
			return string.Format("{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n{4:F5}\t{5:F5}\t{6:F5}\t{7:F5}\n{8:F5}\t{9:F5}\t{10:F5}\t{11:F5}\n{12:F5}\t{13:F5}\t{14:F5}\t{15:F5}\n",
				m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33);
		}
	}
}
