/*
 * Subclass of Gate for the arcade gate 02 kind: it records a numeric type and a world position in
 * the fields inherited from Gate.
 */
using Microsoft.DirectX;

using RocketRacer.Graphics;
using RocketRacer.GameFiles;

namespace RocketRacer.Game.Gates {
    /// <summary>
    /// Arcade gate 02
    /// </summary>
    public class GateArcade02 : Gate {
        public GateArcade02(int type, Vector3 position)
            : base(GateType.ArcadeGate02) {
            base.gateType = type;
            base.gatePosition = position;
        }
    }
}
