/*
 * A health item: on the update where its time equals maxTime it adds a health effect 850 units
 * ahead of the camera, slightly below centre, and then leaves the rest to the base Item update.
 */
using Microsoft.DirectX;

namespace RocketRacer.Game.Items
{
    public class ItemHealth : Item
    {
        public ItemHealth() : base(ItemType.Health) { }
        public override bool Update(GameAsteroidManager asteroidManager)
        {
            if (time == maxTime)
            {
                EffectManager.AddHealthItem(RocketRacer.Graphics.GraphicForm.CameraPos +
                            850f * Vector3.TransformNormal(new Vector3(0, -0.01f, 1),
                            RocketRacer.Graphics.GraphicForm.InverseViewMatrix));
            }
            return base.Update(asteroidManager);
        }
    }
}
