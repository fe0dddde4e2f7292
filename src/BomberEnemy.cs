/*
 * Turns a PlaneEnemy into the bomber: the base constructor builds the model, body and mass, and
 * then every flight, waypoint and bombing value it set is replaced with the bomber's own value
 * from Params.
 */
namespace Motoblast
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// The heavy bomber: flies like the plane, higher and slower, and carpet-bombs the player ahead of it.
    /// </summary>
    public class BomberEnemy : PlaneEnemy
    {
        public BomberEnemy(Model model, Texture2D texture, Vector3 position)
            : base(model, texture, position, 70f, 15f, Params.BOMBER_MASS)
        {
            Type = EnemyType.Bomber;
            Scale = Params.BOMBER_SCALE;
            body.Tag = "bomber";
            // The bomber has its own collision category and mask, so its contact filtering is set
            // per bomber rather than taken from the plane.
            body.CollisionCategories = Params.CC_BOMBER;
            body.CollidesWith = Params.CWITH_BOMBER;
            Speed = Params.BOMBER_SPEED;
            RequestDistance = Params.BOMBER_REQUEST_WAYPOINT_DISTANCE;
            WayPointYOffset = new Vector2(0, Params.BOMBER_WAYPOINT_OFFSET);
            bombMinDistance = Params.BOMBER_BOMB_DISTANCE;
            bombMaxDistance = Params.BOMBER_BOMB_MAX_DISTANCE;
            fireInterval = Params.BOMBER_FIRE_INTERVAL;
            rotationSpeedUp = Params.BOMBER_ROTATION_SPEED_UP;
            rotationSpeedDown = Params.BOMBER_ROTATION_SPEED_DOWN;
        }
    }
}
