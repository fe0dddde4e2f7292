/*
 * Gathers the game's tuning values as public static fields of one class: masses, draw scales,
 * distance and timing limits, health, speed and damage per enemy and boss, scores, three
 * difficulty sets and Farseer collision categories. No method runs here. Each value comes from its
 * field initializer when the type is first initialized, in the order written, so a field computed
 * from another must stay below it. None of the fields is const or readonly, so any code in the
 * assembly can overwrite them while the game runs.
 */
using FarseerPhysics.Dynamics;

namespace Motoblast
{
    /// <summary>
    /// Sealed and internal, with static members only, so values are read as Params.NAME without an
    /// instance and stay out of reach from outside this assembly.
    /// </summary>
    internal sealed class Params
    {
        #region Attributes

        /// <summary>
        /// Masses range from 0.7 for BIKE_ENEMY_MASS to 16 for OBSERVATORY_MASS, which is sixteen
        /// times BIKE_MASS.
        /// </summary>
        public static float BIKE_MASS = 1.0f;
        public static float BOMBER_MASS = 2.0f;
        public static float HELICOPTER_MASS = 2.0f;
        public static float MINE_MASS = 2.0f;
        public static float MISSILE_MASS = 1.0f;
        public static float OBSERVATORY_MASS = 16.0f;
        public static float PLANE_MASS = 2.0f;
        public static float TANK_MASS = 8.0f;
        public static float BIKE_ENEMY_MASS = .7f;
        public static float BOSS_FORTRESS_MASS = 3f;

        /// <summary>
        /// Most scale fields below multiply this value in their initializers. Static initializers
        /// run in textual order, so moving this line beneath them would make them read its default
        /// of 0, and every derived scale would become 0. The product is taken once, so assigning
        /// GLOBAL_SCALE later leaves the scales as they were.
        /// </summary>
        public static float GLOBAL_SCALE = 1.0f;

        /// <summary>
        /// With GLOBAL_SCALE at 1, each scale equals its own factor, e.g. 0.1 × 1 = 0.1 here; a
        /// GLOBAL_SCALE of 2 in its initializer would make this 0.2.
        /// </summary>
        public static float BIKE_SCALE = 0.1f * GLOBAL_SCALE;
        /// <summary>
        /// Not multiplied by GLOBAL_SCALE, so it stays 0.03 whatever that field holds.
        /// </summary>
        public static float BOMB_SCALE = 0.03f;
        public static float BOMBER_SCALE = 3.1f * GLOBAL_SCALE;
        public static float HELICOPTER_SCALE = 0.5f * GLOBAL_SCALE;
        public static float R_HELICOPTER_SCALE = 0.5f * GLOBAL_SCALE;
        /// <summary>
        /// At 8 this is sixteen times HELICOPTER_SCALE and R_HELICOPTER_SCALE, which are both 0.5.
        /// </summary>
        public static float MG_HELICOPTER_SCALE = 8f * GLOBAL_SCALE;
        public static float MINE_SCALE = 0.08f * GLOBAL_SCALE;
        public static float MISSILE_SCALE = 0.1f * GLOBAL_SCALE;
        public static float PLANE_SCALE = 0.19f * GLOBAL_SCALE;
        public static float OBSERVATORY_SCALE = 0.1f * GLOBAL_SCALE;
        public static float TANK_SCALE = 0.16f * GLOBAL_SCALE;
        public static float BIKE_ENEMY_SCALE = 0.1f  * GLOBAL_SCALE;
        public static float BOSS_FORTRESS_SCALE = 0.4f * GLOBAL_SCALE;
        public static float SIGN_SCALE = 0.1f * GLOBAL_SCALE;
        public static float WAREHOUSE_SCALE = 0.7f * GLOBAL_SCALE;

        /// <summary>
        /// These limits mix float and int types; the int ones widen to float when combined with a
        /// float, but arithmetic between two int fields stays integer.
        /// </summary>
        public static float BULLET_DRAWING_DISTANCE = 1000000.0f;
        public static int PLANE_MAX_BEHIND_DISTANCE = 50;
        public static int PLANE_MAX_AHEAD_DISTANCE = 1200;
        public static int ENEMY_MAX_BEHIND_DISTANCE = 4000000;
        public static int ENEMY_DRAW_AHEAD_DISTANCE = 1000;
        public static int SHOW_HIT_FRAMES = 2;

        public static float MINE_BLINK_INTERVAL = 2000.0f;
        
        /// <summary>
        /// ORIGIN_LEFT_OFFSET is the negation of ORIGIN_OFFSET, yet both are separate literals, so
        /// changing one does not update the other.
        /// </summary>
        public static float ORIGIN_OFFSET = 4.0f;
        public static float ORIGIN_LEFT_OFFSET = -4.0f;

        public static float ARM_OFFSET = 0f;
        public static float ARM_LENGTH = 8f;

        public static float AERIAL_ENEMY_EXPLOSION_DAMAGE = 20;

        //Boss Stats
        public static float BOSS_PLANE_SPEED = 0.009f;
        /// <summary>
        /// Full health rises across the bosses: 500 for the plane, 600 for the bomber and 1000 for
        /// the fortress.
        /// </summary>
        public static float BOSS_PLANE_FULLHEALTH = 500;

        public static float BOSS_BOMBER_SPEED = 0.05f;
        public static float BOSS_BOMBER_FULLHEALTH = 600;

        public static float BOSS_FORTRESS_SPEED = 0.1f;
        public static float BOSS_FORTRESS_BULLET_SPEED = 3f;
        public static float BOSS_FORTRESS_FULLHEALTH = 1000;
        public static int BOSS_FORTRESS_REQUEST_WAYPOINT_DISTANCE = 10;
        /// <summary>
        /// The up rate is five times the down rate, 0.5 against 0.1, the same pair the plane and
        /// rocket helicopter use; the machine-gun helicopter's up rate is 0.6.
        /// </summary>
        public static float BOSS_FORTRESS_TURNING_RATE_UP = 0.5f;
        public static float BOSS_FORTRESS_TURNING_RATE_DOWN = 0.1f;
        public static float BOSS_FORTRESS_DAMAGE_GATLING = 1;
        public static float BOSS_FORTRESS_DAMAGE_MISSILE = 3;
        public static float BOSS_FORTRESS_MAX_ATTACK_DISTANCE = 100;
        /// <summary>
        /// With a gatling interval of 0.04 and a missile interval of 0.5, 12.5 gatling intervals
        /// fit in one missile interval.
        /// </summary>
        public static float BOSS_FORTRESS_FIRE_INTERVAL = 0.04f;
        public static float BOSS_FORTRESS_MISSILE_LAUNCH_INTERVAL = 0.5f;
        public static int BOSS_FORTRESS_WAYPOINT_OFFSET = 50;
        public static float BOSS_FORTRESS_GATLING_HEALTH = 20;

        /// <summary>
        /// Five durations totalling 29. The array object is shared, so writing an element changes
        /// it for every reader, and an index of 5 or above throws IndexOutOfRangeException.
        /// </summary>
        public static float[] BOSS_FORTRESS_ATTACK_MODES_DURATIONS = new float[] {3f, 3f, 14f, 3f, 6f};

        //Enemy Stats
        public static float BOMBER_FULLHEALTH = 70;
        public static float BOMBER_SPEED = 0.1f;
        public static float BOMBER_BOMB_DISTANCE = 40;
        public static float BOMBER_BOMB_MAX_DISTANCE = 550;
        public static float BOMBER_BOMB_DAMAGE = 2;
		public static float BOMBER_FIRE_INTERVAL = 0.15f;
		public static float BOMBER_START_BEHIND_DISTANCE= 300;
        public static int BOMBER_REQUEST_WAYPOINT_DISTANCE = 100;
        /// <summary>
        /// The up speed is three times the down speed, 0.03 against 0.01; the plane below uses 0.07
        /// and 0.03.
        /// </summary>
        public static float BOMBER_ROTATION_SPEED_UP = 0.03f;
        public static float BOMBER_ROTATION_SPEED_DOWN = 0.01f;
        public static int BOMBER_WAYPOINT_OFFSET = 120;

        /// <summary>
        /// HELICOPTER_WAYPOINT_OFFSET is an int, 53, while R_HELICOPTER_WAYPOINT_OFFSET below is a
        /// float, 75.
        /// </summary>
        public static float HELICOPTER_SPEED = 0.16f;
        public static int HELICOPTER_WAYPOINT_OFFSET = 53;
        public static int HELICOPTER_TURN_DISTANCE = 100;
        public static int HELICOPTER_START_AHEAD_DISTANCE = 400;

        /// <summary>
        /// Against the R_ group below, this one has less health (35 against 40), half the damage (2
        /// against 4), a shorter attack distance (240 against 300) and under a third of the fire
        /// interval (0.09 against 0.3).
        /// </summary>
        public static float MG_HELICOPTER_FULLHEALTH = 35;
        public static int MG_HELICOPTER_REQUEST_WAYPOINT_DISTANCE = 16;
        public static float MG_HELICOPTER_TURNING_RATE_UP = 0.6f;
        public static float MG_HELICOPTER_TURNING_RATE_DOWN = 0.1f;
        public static float MG_HELICOPTER_DAMAGE = 2;
        public static int MG_HELICOPTER_MAX_ATTACK_DISTANCE = 240;
        public static float MG_HELICOPTER_FIRE_INTERVAL = 0.09f;

        public static float R_HELICOPTER_FULLHEALTH = 40;
        public static int R_HELICOPTER_REQUEST_WAYPOINT_DISTANCE = 20;
        public static float R_HELICOPTER_TURNING_RATE_UP = 0.5f;
        public static float R_HELICOPTER_TURNING_RATE_DOWN = 0.1f;
        public static float R_HELICOPTER_DAMAGE = 4;
        public static float R_HELICOPTER_WAYPOINT_OFFSET = 75;
        public static int R_HELICOPTER_MAX_ATTACK_DISTANCE = 300;
        public static float R_HELICOPTER_FIRE_INTERVAL = 0.3f;        
        
        /// <summary>
        /// MINE_EXPLOSION_FORCE, 40000, is 400 times TANK_EXPLOSION_FORCE. Mine and missile full
        /// health of 1 is the lowest in this class.
        /// </summary>
        public static float MINE_EXPLOSION_FORCE = 40000.0f;
        public static float MINE_FULLHEALTH = 1;
        public static float MINE_DAMAGE = 2;

        public static float MISSILE_ROTATION_SPEED = 0.08f;
        public static float MISSILE_FULLHEALTH = 1;
        public static float MISSILE_DAMAGE = 6;

        public static float OBSERVATORY_FULLHEALTH = 5;
        public static float OBSERVATORY_FIRE_INTERVAL = 3f;

        public static float WAREHOUSE_FULLHEALTH = 30;

        /// <summary>
        /// The plane group mixes int and float. Dividing two int fields truncates, e.g.
        /// PLANE_BOMB_MAX_DISTANCE / PLANE_BOMB_MIN_DISTANCE is 240 / 130 = 1, not about 1.85.
        /// </summary>
        public static int PLANE_BOMB_MIN_DISTANCE = 130;
        public static int PLANE_BOMB_MAX_DISTANCE = 240;
		public static int PLANE_FIRE_INTERVAL = 1;
		public static int PLANE_BOMB_DAMAGE = 10;
		public static int PLANE_START_BEHIND_DISTANCE = 800;
        public static float PLANE_FULLHEALTH = 15;
        public static float PLANE_SPEED = 0.18f;
        public static float PLANE_ROTATION_SPEED_UP = 0.07f;
        public static float PLANE_ROTATION_SPEED_DOWN = 0.03f;
        public static int PLANE_REQUEST_WAYPOINT_DISTANCE = 100;
        public static float PLANE_TURNING_RATE_UP = 0.5f;
        public static float PLANE_TURNING_RATE_DOWN = 0.1f;
        public static int PLANE_WAYPOINT_OFFSET = 120;

        /// <summary>
        /// Cannon rotation speed is eight times turret rotation speed, 0.16 against 0.02.
        /// </summary>
        public static float TANK_CANNON_ROTATION_SPEED = 0.16f;
        public static float TANK_TURRET_ROTATION_SPEED = 0.02f;
        public static float TANK_DAMAGE = 8;
        public static float TANK_BULLET_SPEED = 1.4f;
        public static float TANK_BULLET_RADIUS = 1f;
        public static float TANK_FIRE_PERIOD = 2500;
        public static float TANK_FULLHEALTH = 15;
        public static float TANK_SPEED = 0.008f;
        public static float TANK_EXPLOSION_FORCE = 100f;

        public static float BIKE_DAMAGE = 2;
        public static float BIKE_BULLET_SPEED = 1.5f;
		public static float BIKE_FIRE_INTERVAL = 120;
		public static float BIKE_SPEED = 0.1f;
		public static float BIKE_FULLHEALTH = 12;
		public static float BIKE_MAX_ATTACK_DISTANCE = 200;
		public static float BIKE_START_BEHIND_DISTANCE = 400;

        //projectil properties
        public static float EXPLOSIVE_BULLET_SPEED = 11000;
        public static float EXPLOSIVE_BULLET_HARMAREA = 100;
        
        public static float PROJECTILE_COLLISION_SPHERE_RADIUS = 1;
        public static float PROJECTILE_SPEED = 0.15f;

        /// <summary>
        /// Bombs and missiles share a collision sphere radius of 3, three times
        /// PROJECTILE_COLLISION_SPHERE_RADIUS.
        /// </summary>
        public static float BOMB_COLLISION_SPHERE_RADIUS = 3;
        
        public static float MISSILE_SPEED = 0.09f;
        public static float MISSILE_COLLISION_SPHERE_RADIUS = 3;
        
        public static float PLAYER_BULLET_TIME_2_LIVE = 8f;
        public static float EXPLOSIVE_BULLET_TIME_2_LIVE = 3.5f;
        public static float PROJECTILE_TIME_2_LIVE = 4f;
        
        // game logic
        public static int COMBO_TIMER = 1;
     
        public static int IMPRESSIVE_SCORE_MIN = 2000;

        /// <summary>
        /// Kill scores span 15 for a missile to 250 for a rocket helicopter; the bomber, at 200, is
        /// worth four times the plane.
        /// </summary>
        public static int SCORE_MINE = 20;
        public static int SCORE_PLANE = 50;
        public static int SCORE_TANK = 100;
        public static int SCORE_OBSERVATORY = 80;
        public static int SCORE_MISSILE = 15;
        public static int SCORE_MG_HELICOPTER = 150;
        public static int SCORE_BOMBER = 200;
        public static int SCORE_ROCKET_HELICOPTER = 250;
        public static int SCORE_BIKE = 130;

        public static float SCORE_S_FACTOR = 1.2f;
        /// <summary>
        /// Stunt minimums are 160 for a jump, 100 for an endo and 90 for a wheelie, with per-metre
        /// rates of 0.2, 2 and 4. Only the jump rate is a float: 200 × 0.2 gives 40, while an int
        /// times an int rate stays int.
        /// </summary>
        public static int SCORE_MIN_METER_JUMP = 160;
        public static int SCORE_MIN_METER_ENDO = 100;
        public static int SCORE_MIN_METER_WHEELIE = 90;
        public static float SCORE_PER_METER_JUMP = 0.2f;
        public static int SCORE_PER_METER_ENDO = 2;
        public static int SCORE_PER_METER_WHEELIE = 4;
        public static float SCORE_MIN_FLIP_ROTATION = 3.7699115f;
        public static int SCORE_FRONT_FLIP = 120;
        public static int SCORE_BACK_FLIP = 90;
        
        /// <summary>
        /// This set and the _MEDIUM and _HARD sets repeat the same five names with a suffix. From
        /// this set to hard, the points multiplier rises 1, 2, 3 and the enemy damage factor 0.75,
        /// 1, 1.5. The combo factor falls 0.25, 0.15, 0.1, player damage 3, 2, 1.5 and the
        /// checkpoint time factor 1, 0.9, 0.8.
        /// </summary>
        public static float COMBO_FACTOR = 0.25f;
        public static float PLAYER_DAMAGE = 3f;
        public static float ENEMY_DAMAGE_FACTOR = 0.75f;
        public static float CHECKPOINT_TIME_FACTOR = 1f;
        public static float POINTS_MULTIPLICATOR = 1f;
        
        public static float COMBO_FACTOR_MEDIUM = 0.15f;
        public static float PLAYER_DAMAGE_MEDIUM = 2f;
        public static float ENEMY_DAMAGE_FACTOR_MEDIUM = 1f;
        public static float CHECKPOINT_TIME_FACTOR_MEDIUM = 0.9f;
        public static float POINTS_MULTIPLICATOR_MEDIUM = 2f;
        
        public static float COMBO_FACTOR_HARD = 0.1f;
        public static float PLAYER_DAMAGE_HARD = 1.5f;
        public static float ENEMY_DAMAGE_FACTOR_HARD = 1.5f;
        public static float CHECKPOINT_TIME_FACTOR_HARD = 0.8f;
        public static float POINTS_MULTIPLICATOR_HARD = 3f;
        /// <summary>
        /// These two have no _MEDIUM or _HARD counterparts.
        /// </summary>
        public static float COMBO_FULL_AMOUNT = 10000;
        public static float COMBO_LIFE_REPLENISH = 50;
        
        public static int PLAYER_FULL_HEALTH = 100;
        public static int PLAYER_SHOOTING_RANGE = 1000;
        public static float PLAYER_SHOOT_INTERVAL = 0.05f;
        public static float PLAYER_BULLET_SPEED = 0.065f;

        /// <summary>
        /// Farseer's Category is a flags enum with one bit per CatN. The CC_ fields take distinct
        /// bits: Cat1, Cat2, Cat3 and Cat9 through Cat16. Cat4 to Cat8 are not used in this class.
        /// </summary>
        public static Category CC_DRIVER = Category.Cat1;
        public static Category CC_TERRAIN = Category.Cat3;
        public static Category CC_BOMB = Category.Cat9;
        public static Category CC_BOMBER = Category.Cat10;
        public static Category CC_PLANE = Category.Cat11;
        public static Category CC_MISSILE = Category.Cat12;
        public static Category CC_GROUND_ENEMY = Category.Cat13;
        public static Category CC_PROJECTILE = Category.Cat14;
        public static Category CC_MG_HELI = Category.Cat15;
        public static Category CC_ROCKET_HELI = Category.Cat16;

        /// <summary>
        /// Declared after the other CC_ fields but above every CWITH_ initializer that reads it, as
        /// the textual initialization order requires.
        /// </summary>
        public static Category CC_PLAYER_BULLET = Category.Cat2;
        
        /// <summary>
        /// CWITH_ values are bitwise ORs of CC_ bits, e.g. CWITH_BOMB is Cat2 | Cat3. Farseer lets
        /// two fixtures collide only when each one's CollidesWith contains the other's
        /// CollisionCategories, so a mask here has effect only together with the mask on the other
        /// body.
        /// </summary>
        public static Category CWITH_DRIVER = Category.All;
        public static Category CWITH_BOMB = CC_PLAYER_BULLET | CC_TERRAIN ;
        public static Category CWITH_TERRAIN = Category.All;
        public static Category CWITH_BOMBER = CC_TERRAIN | CC_PLAYER_BULLET | CC_DRIVER;
        public static Category CWITH_PLANE = CC_TERRAIN | CC_PLAYER_BULLET | CC_DRIVER;
        public static Category CWITH_MG_HELI = CC_TERRAIN | CC_PLAYER_BULLET | CC_DRIVER;
        public static Category CWITH_ROCKET_HELI = CC_TERRAIN | CC_PLAYER_BULLET | CC_DRIVER;
        public static Category CWITH_MISSILE = CC_TERRAIN | CC_PLAYER_BULLET | CC_DRIVER;
        /// <summary>
        /// The only enemy mask that includes its own category, so two fixtures that both carry
        /// CC_GROUND_ENEMY and this mask can collide with each other. The bomber, plane,
        /// helicopter, missile and projectile masks all equal Cat1 | Cat2 | Cat3.
        /// </summary>
        public static Category CWITH_GROUND_ENEMY = CC_TERRAIN | CC_PLAYER_BULLET | CC_DRIVER | CC_GROUND_ENEMY;
        public static Category CWITH_PROJECTILE = CC_TERRAIN | CC_PLAYER_BULLET | CC_DRIVER;
        public static Category CWITH_PLAYER_BULLET = Category.All;

        public static float VIBRATION_TIME = 0.1f;
        public static float FAKE_LOADING_TIME = 3f;

        #endregion
    }
}
