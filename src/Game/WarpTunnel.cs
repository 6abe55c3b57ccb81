using Microsoft.DirectX;

namespace RocketRacer.Game
{
	/// <summary>
	/// Straight tube between two linked teleporter gates. It may be entered and left only through
	/// the gate openings at its ends.
	/// </summary>
	public class WarpTunnel
	{
		public const float Radius = 300f;
		/// <summary>
		/// Distance between the lightspeed effects along the tunnel.
		/// </summary>
		const float EffectSpacing = 400f;

		Vector3 startPos;
		Vector3 endPos;
		Vector3 direction;
		float length;

		public WarpTunnel(Vector3 setStartPos, Vector3 setEndPos)
		{
			startPos = setStartPos;
			endPos = setEndPos;
			direction = endPos - startPos;
			length = direction.Length();
			if (length > 0)
				direction = direction * (1f / length);
		}

		/// <summary>
		/// True inside the tube. isOnSide: within Radius of either end point (a gate opening).
		/// isOnEnd: beyond either end along the axis, within Radius of it, but not at the opening.
		/// </summary>
		public bool InsideThisTunnel(Vector3 position, out bool isOnSide, out bool isOnEnd)
		{
			Vector3 relPos = position - startPos;
			float along = Vector3.Dot(relPos, direction);
			float axisDistanceSq = relPos.LengthSq() - along * along;
			bool nearAxis = axisDistanceSq < Radius * Radius;
			isOnSide = relPos.Length() < Radius || (position - endPos).Length() < Radius;
			isOnEnd = nearAxis && !isOnSide && (along < 0 || along > length);
			return nearAxis && along >= 0 && along <= length;
		}

		/// <summary>
		/// Adds lightspeed effects along the tunnel (EffectManager skips far ones).
		/// </summary>
		public void Render()
		{
			for (float along = 0; along <= length; along += EffectSpacing)
				EffectManager.AddLightspeedEffect(startPos + direction * along);
		}
	}
}
