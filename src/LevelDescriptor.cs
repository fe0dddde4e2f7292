using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace Motoblast
{
    /// <summary>
    /// Stores info about a level
    /// </summary>
    public sealed class LevelDescriptor
    {
        // info from the level file, which is read in the construktor
        // position of the player at level start
        private  Vector2 playerStartPosition;

        private MissionGoal missionGoal;

        /// <summary>
        /// Descriptor of the goal of a mission.
        /// </summary>
        public MissionGoal GoalOfMission
        {
            get { return missionGoal; }
        }

        // Terrain data
        private  List<Vector2[]> terrainChunks;

        /// <summary>
        /// List of terrain chunks for the level.
        /// </summary>
        public List<Vector2[]> Terrain
        {
            get { return terrainChunks; }
        }
        
        /// <summary>
        /// List of terrain segments for the level.
        /// </summary>
        public List<Vector2[]> TerrainSegments
        {
            get { return terrainSegments; }
        }
        
        private List<Vector2[]> terrainSegments;

        /// <summary>
        /// Get the height of the terrain at x location in world units.
        /// </summary>
        /// <param name="xPos">The x location of the terrain height desired.</param>
        /// <returns>The height of that location.</returns>
        public float terrainHeightAt(float xPos)
        {
            // Returns the larger Y of two hull points: the first one strictly right of xPos and
            // the one before it. No interpolation is done. Example: with hull (0,10),(200,40),
            // xPos 50 gives 40. Left of the first point the result is max(firstY, 0). At or past
            // the last point nothing matches and the result is 0. Needs terrainHull, which only
            // the file constructor builds.
            float height1 = 0;
            float height2 = 0;
            for (int i = 0; i < terrainHull.Count; i += 1)
            {
                if (terrainHull[i].X > xPos)
                {
                    height1 = terrainHull[i].Y;
                    if (i > 0)
                    {
                        height2 = terrainHull[i-1].Y;
                    }
                    break;
                }
            }
            return Math.Max(height1,height2);
        }

        # region Enemies and Checkpoints.
        private List<EnemyEntity> enemies;

        /// <summary>
        /// List of enemy objects of the current level sorted by their position.
        /// </summary>
        public List<EnemyEntity> Enemies
        {
            get { return enemies; }
        }

        private List<DialogEntity> dialogs;

        /// <summary>
        /// List of dialog start objects of the current level sorted by their position.
        /// </summary>
        public List<DialogEntity> Dialogs
        {
            get { return dialogs; }
        }

        /// <summary>
        /// Position of the player at the beginning of the game in world units.
        /// </summary>
        public Vector3 InitialPlayerPosition
        {
            // Z is always 0, and Y is used as read, not negated.
            get { return new Vector3(playerStartPosition, 0); }
        }

        /// <summary>
        /// Get the checkpoints in the level.
        /// </summary>
        public List<CheckpointEntity> Checkpoints
        {
            get { return checkpoints; }
        }

        private List<CheckpointEntity> checkpoints;
        #endregion 


        /// <summary>
        /// Stores the terrain hull sorted by x value.
        /// </summary>
        private List<Vector2> terrainHull;

        /// <summary>
        /// The level terrain hull sorted by x value.
        /// </summary>
        public List<Vector2> TerrainHull 
        { 
            get { return terrainHull; } 
        }

        # region Actual level map code
        /// <summary>
        /// Default constructor. Initializes a level descriptor for a random
        /// stretch of ground.
        /// </summary>
        public LevelDescriptor()
        {
            // Builds one chunk of 160 points spaced 200 apart, from x -150 to 31650. Next(0, 2)
            // yields 0 or 1, so each Y is -50 or 0.5. Enemies, dialogs, checkpoints, assets, the
            // hull and the segments all stay null.
            Vector2[] terrain = new Vector2[160];
            terrainChunks = new List<Vector2[]>();

            Random r = new Random();
            for (int i = 0; i < terrain.Length; i += 1)
            {
                terrain[i] = new Vector2(200 * i - 150, r.Next(0, 2) * 50.5f - 50);
            }
            terrainChunks.Add(terrain);
        }

        /// <summary>
        /// Constructs the level discriptor from a file
        /// Sets the values according to the file.
        /// </summary>
        /// <param name="filename">The filename to be read from.</param>
        public LevelDescriptor(String filename)
        {
            int x;
            int y;

            //opening the file for level creation
            XDocument document;
            using Stream stream = TitleContainer.OpenStream(filename);
            // The using declaration keeps the stream open until the constructor returns. A bad
            // number, an unknown enum name or a missing attribute throws, so a malformed file
            // aborts construction.
            document = XDocument.Load(stream);
            XElement levelfile = document.Element("level");

            // Player start position and mission settings.
            XElement settingssection = levelfile.Element("settings");
            XElement positionelement = settingssection.Element("playerPosition");
            x = int.Parse(positionelement.Attribute("X").Value);
            y = int.Parse(positionelement.Attribute("Y").Value);

            playerStartPosition = new Vector2(x, y);

            missionGoal = new MissionGoal();
            if (settingssection != null)
            {
                // Mission goal settings.
                positionelement = settingssection.Element("missionGoal");

                // Enum.Parse is called with ignoreCase false, so the attribute text must match a
                // member name exactly, including case.
                missionGoal.missionType = (MissionType)Enum.Parse(typeof(MissionType), positionelement.Attribute("missionType").Value, false);
                missionGoal.enemyType = (EnemyType)Enum.Parse(typeof(EnemyType), positionelement.Attribute("enemyType").Value, false);
                missionGoal.missionGoalText = positionelement.Attribute("missionGoal").Value;
                missionGoal.missionFailText = positionelement.Attribute("missionFailText").Value;
                // crashAllowed is filled from the attribute named crashNeeded.
                missionGoal.crashAllowed = bool.Parse(positionelement.Attribute("crashNeeded").Value);
                missionGoal.nitroAllowed = bool.Parse(positionelement.Attribute("nitroAllowed").Value);
                missionGoal.comboAllowed = bool.Parse(positionelement.Attribute("comboAllowed").Value);
                missionGoal.shootingAllowed = bool.Parse(positionelement.Attribute("shootingAllowed").Value);
                missionGoal.minScoreC = int.Parse(positionelement.Attribute("minScoreC").Value);
                missionGoal.minScoreB = int.Parse(positionelement.Attribute("minScoreB").Value);
                missionGoal.minScoreA = int.Parse(positionelement.Attribute("minScoreA").Value);
                missionGoal.landscapeType = (LandscapeType)Enum.Parse(typeof(LandscapeType), positionelement.Attribute("landscapeType").Value, false);
                missionGoal.paramEasy = int.Parse(positionelement.Attribute("paramEasy").Value);
                missionGoal.paramMedium = int.Parse(positionelement.Attribute("paramMedium").Value);
                missionGoal.paramHard = int.Parse(positionelement.Attribute("paramHard").Value);
            }

            terrainChunks = new List<Vector2[]>();
            settingssection = levelfile.Element("terrain");
            // Descendants finds chunk elements at any depth. Chunks keep document order, and
            // points keep file order without sorting.
            foreach (var chunk in settingssection.Descendants("chunk"))
            {
                // Insert points into chunk
                List<XElement> pointList = chunk.Elements("point").ToList<XElement>();
                Vector2[] terrain = new Vector2[pointList.Count];
                for (int i = 0; i < pointList.Count; i += 1)
                {
                    XElement point = pointList[i];
                    x = int.Parse(point.Attribute("X").Value);
                    y = int.Parse(point.Attribute("Y").Value);
                    terrain[i] = new Vector2(x, y);
                }
                terrainChunks.Add(terrain);
            }

            // Reading in enemies
            enemies = new List<EnemyEntity>();
            settingssection = levelfile.Element("enemies");
            foreach (var enemy in settingssection.Descendants("enemy"))
            {
                // Since it's retrived as string, convert it to int values.
                x = int.Parse(enemy.Attribute("X").Value);
                y = int.Parse(enemy.Attribute("Y").Value);
                EnemyType enemyType = (EnemyType)Enum.Parse(typeof(EnemyType), enemy.Attribute("type").Value, false);

                // Bombers move forward by the draw-ahead distance. Planes and bikes move by that
                // distance plus their own start-behind distance. Other types keep the file X. The
                // shift happens before sorting, so the sort uses the shifted X.
                switch (enemyType)
                {
                    // Move the position away from the player.
                    case EnemyType.Bomber: enemies.Add(new EnemyEntity(EnemyType.Bomber,
                        new Vector2(x + Params.ENEMY_DRAW_AHEAD_DISTANCE, y))); break;
                    case EnemyType.Plane: enemies.Add(new EnemyEntity(EnemyType.Plane,
                        new Vector2(x + Params.PLANE_START_BEHIND_DISTANCE + Params.ENEMY_DRAW_AHEAD_DISTANCE, y))); break;
                    case EnemyType.Bike: enemies.Add(new EnemyEntity(EnemyType.Bike,
                        new Vector2(x + Params.BIKE_START_BEHIND_DISTANCE + Params.ENEMY_DRAW_AHEAD_DISTANCE, y))); break;
                    default: enemies.Add(new EnemyEntity(enemyType, new Vector2(x, y))); break;

                }
            }

            // List.Sort is unstable and the comparers look at X only, so entries that share an X
            // can come out in any order.
            enemies.Sort(compareEnemyPositions);

            // Read in checkpoints
            checkpoints = new List<CheckpointEntity>();
            settingssection = levelfile.Element("checkpoints");
            foreach (var checkpoint in settingssection.Descendants("checkpoint"))
            {
                x = int.Parse(checkpoint.Attribute("X").Value);
                y = int.Parse(checkpoint.Attribute("Y").Value);
                int t = int.Parse(checkpoint.Attribute("time").Value);
                int l = int.Parse(checkpoint.Attribute("life").Value);
                checkpoints.Add(new CheckpointEntity(new Vector2(x, y), t, l));
            }

            checkpoints.Sort(compareCheckpointPositions);

            // Read in dialogs
            dialogs = new List<DialogEntity>();
            settingssection = levelfile.Element("dialogs");
            // Only the dialogs section is optional. A missing terrain, enemies, checkpoints or
            // assets element makes Descendants run on null and throw.
            if (settingssection != null)
            {
                foreach (var d in settingssection.Descendants("dialog"))
                {
                    x = int.Parse(d.Attribute("X").Value);
                    y = int.Parse(d.Attribute("Y").Value);
                    int id = int.Parse(d.Attribute("id").Value);
                    // Dialog and asset Y values are negated. Player start, terrain, enemy and
                    // checkpoint Y values are used as written.
                    dialogs.Add(new DialogEntity(id, new Vector2(x, -y)));
                }
            }

            dialogs.Sort(compareDialogPositions);

            // Read in assets
            assets = new List<Asset>();
            // Assets stay in file order. correctPositions later replaces their Y, so the file
            // value survives only for assets at or left of the first hull point.
            settingssection = levelfile.Element("assets");
            foreach (var asset in settingssection.Descendants("asset"))
            {
                x = int.Parse(asset.Attribute("X").Value);
                y = int.Parse(asset.Attribute("Y").Value);
                AssetType assetType = (AssetType)Enum.Parse(typeof(AssetType), asset.Attribute("type").Value, false);
                assets.Add(new Asset(new Vector2(x, -y), assetType));
            }

            // Calculate Terrain Hull from level source.
            terrainHull = createTerrainHull(terrainChunks);

            // Place the assets on the terrain.
            correctPositions();
        }

        /// <summary>
        /// Create a sorted list of polygon corners as list of terrain chunks.
        /// This does not create a hull. Actually it keeps multiple y values for one x value
        /// if applied on multiple terrain chunks.
        /// </summary>
        private List<Vector2> createTerrainHull(List<Vector2[]> chunks)
        {
            // Merges every chunk into one list sorted by X. Overlapping chunks leave several
            // points with the same X, and their relative order is arbitrary.
            List<Vector2> hull = new List<Vector2>();
            foreach (Vector2[] chunk in chunks)
            {
                for (int i = 0; i < chunk.Length; i += 1)
                {
                    hull.Add(chunk[i]);
                }
            }
            hull.Sort(compareVectors);
            return hull;
        }

        private int compareVectors(Vector2 vec1, Vector2 vec2)
        {
            if (vec1.X > vec2.X) { return 1; }
            if (vec1.X < vec2.X) { return -1; }
            else { return 0; }
        }

        private int compareEnemyPositions(EnemyEntity en1, EnemyEntity en2)
        {
            if (en1.position.X > en2.position.X) { return 1; }
            if (en1.position.X < en2.position.X) { return -1; }
            else { return 0; }
        }

        private int compareCheckpointPositions(CheckpointEntity en1, CheckpointEntity en2)
        {
            if (en1.position.X > en2.position.X) { return 1; }
            if (en1.position.X < en2.position.X) { return -1; }
            else { return 0; }
        }

        private int compareDialogPositions(DialogEntity de1, DialogEntity de2)
        {
            if (de1.position.X > de2.position.X) { return 1; }
            if (de1.position.X < de2.position.X) { return -1; }
            else { return 0; }
        }
        #endregion

        #region Assets
        private List<Asset> assets;
        /// <summary>
        /// The list of assets.
        /// </summary>
        public List<Asset> Assets { get { return assets; } }

        /// <summary>
        /// Drops each asset onto the terrain. The loop keeps overwriting, so the last hull point
        /// left of the asset wins, which picks the segment that contains it. Past the last point
        /// the final segment is extrapolated. Assets at or left of the first point keep their Y and
        /// get no world matrix.
        /// </summary>
        private void correctPositions()
        {
            foreach (Asset a in assets)
            {
                for (int i = 0; i < terrainHull.Count - 1; i+=1)
                {
                    // Example: points (0,0) and (200,100) with asset X 50 give t = 0.25 and Y =
                    // 25. The tilt is then (50/26.1 % 1)*0.2+0.1, about 0.283 radians. Because %
                    // keeps the dividend's sign, the angle lies between -0.1 and 0.3.
                    if (terrainHull[i].X < a.position.X)
                    {
                        // Lerp towards the next one according to x distance.
                        a.position.Y = MathHelper.Lerp(terrainHull[i].Y, terrainHull[i + 1].Y, (a.position.X - terrainHull[i].X) / (terrainHull[i + 1].X - terrainHull[i].X));
                        // Get a z direction rotation from x positions.
                        a.world = 
                            Matrix.CreateScale(Params.SIGN_SCALE) *
                            Matrix.CreateRotationZ((a.position.X / (a.position.Y + 1.1f) % 1f) * 0.2f + 0.1f) *
                            Matrix.CreateTranslation(new Vector3(a.position.X, a.position.Y, 0f));
                    }
                }
            }
        }
        #endregion
    }
}
