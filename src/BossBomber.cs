namespace Motoblast
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// The bomber that threatens Evelyna: a slow boss bomber on the terrain waypoints.
    /// </summary>
    public class BossBomber : BomberEnemy
    {
        public BossBomber(Model model, Texture2D texture, Vector3 position)
            : base(model, texture, position)
        {
            Type = EnemyType.BossBomber;
            // This overrides the bomber speed set by the base constructor. isBoss marks it as a
            // boss.
            Speed = Params.BOSS_BOMBER_SPEED;
            isBoss = true;
        }
    }
}
