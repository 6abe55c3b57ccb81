/*
 * Declares enumerations for fly states and for bullet, gate and item kinds, each in its own
 * namespace. The member order fixes each member's underlying integer value.
 */
using RocketRacer.Game;


namespace RocketRacer
{
    public enum FlyStatus { Normal, Throw, Hit, Happy, Looping, Magnet, Teleport, Grab, Lose };
}


namespace RocketRacer.Game.Bullets
{
    public enum BulletType { Normal };
}


namespace RocketRacer.Game.Gates
{
    public enum GateType { NormalGate, SpeedGate, TeleporterGate, ArcadeGate01, ArcadeGate02, ArcadeGate03, KeyGate01, KeyGate02, KeyGate03, BlackHole, FinalGate };
}


namespace RocketRacer.Game.Items
{
    public enum ItemType { Health, Gravitron, Speed, Shield, ExtraLife, Key01, Key02, Key03 };
}
