using Microsoft.DirectX;

namespace RocketRacer.Game.Gates
{
	/// <summary>
	/// A gate of the level; the list it is in (GateType) decides what passing it does.
	/// </summary>
	public class Gate
	{
		protected int gateType;
		protected Vector3 gatePosition;
		bool active = true;
		string id = "";
		string linkID = "";
		float size = Level.SectorSize;
		int timeBonusInSec = 0;

		public Gate(GateType setType)
		{
			gateType = (int)setType;
		}

		public Vector3 Position
		{
			get { return gatePosition; }
			set { gatePosition = value; }
		}

		/// <summary>
		/// False once passed.
		/// </summary>
		public bool Active
		{
			get { return active; }
			set { active = value; }
		}

		/// <summary>
		/// Teleporter gates: a gate whose LinkID names another gate's ID gets a warp tunnel to it.
		/// </summary>
		public string ID
		{
			get { return id; }
			set { id = value; }
		}

		public string LinkID
		{
			get { return linkID; }
			set { linkID = value; }
		}

		/// <summary>
		/// Radius in units within which the gate is passed or hit.
		/// </summary>
		public float Size
		{
			get { return size; }
			set { size = value; }
		}

		public int TimeBonusInSec
		{
			get { return timeBonusInSec; }
			set { timeBonusInSec = value; }
		}
	}
}
