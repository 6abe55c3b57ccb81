/*
 * Builds a key gate by passing KeyGate02 to the base Gate constructor, then storing the given type
 * and position.
 */
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;

namespace RocketRacer.Game.Gates
{
    public class GateKey02 : Gate
    {
        public GateKey02(int type, Vector3 position)
            : base(GateType.KeyGate02)
        {
            this.gateType = type;
            gatePosition = position;
        }
    }
}
