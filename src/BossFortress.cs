/*
 * An airborne boss enemy with a two-part physics body, a timed attack cycle, two ways of moving
 * and a bone-animated model with a sliding gatling gun. Update either lets a dying fortress fall,
 * or moves it and then advances the attack state machine, which raises attacks and sets
 * AttackOrigin and AttackDirection when a shot is due. OnCollision sends player-bullet damage to
 * the hull or the gatling depending on which fixture was hit and on the current attack mode. Draw
 * reads the gatling offset from Attack and the hit counters from OnCollision, and counts those
 * counters down once per call.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;

namespace Motoblast {
	public sealed class BossFortress : AirborneEnemy {
		/// <summary>
		/// The modes run in declared order and wrap from Missile back to Reload; each mode's
		/// position here is its index in modeDurations.
		/// </summary>
		private enum AttackMode {
			Reload,
			GatlingDown,
			GatlingShoot,
			GatlingUp,
			Missile
		}

		private TimeSpan timeSinceAttack = TimeSpan.Zero;
		private Vertices fortVertices;
		private float attackDistance;
		private float attackTimeSpanGatling;
		private float attackTimeSpanMissile;
		private float modeDuration;
		/// <summary>
		/// Per-mode durations in seconds, indexed in AttackMode order, so at least five entries are
		/// required; modeDuration is compared against them after elapsed milliseconds are converted
		/// to seconds.
		/// </summary>
		private float[] modeDurations;
		public bool aggressiveMode;
		private AttackMode attackMode = AttackMode.Reload;
		/// <summary>
		/// Refilled each time GatlingShoot begins; when it reaches zero the gatling retracts early.
		/// </summary>
		private float gatlingHealth;
		/// <summary>
		/// Frames left to flash the gatling after it is hit; it drives the gatling's AmbientColor
		/// in Draw.
		/// </summary>
		private int gatlingHit = 0;
		private Random random;
		private float fortressZRotationValue;
		private float rotorRotationValue;
		private ModelBone mainBone;
		private ModelBone rotor1Bone;
		private ModelBone rotor2Bone;
		private ModelBone rotor3Bone;
		private ModelBone rotor4Bone;
		private Matrix mainTransform;
		private Matrix rotor1Transform;
		private Matrix rotor2Transform;
		private Matrix rotor3Transform;
		private Matrix rotor4Transform;
		private Matrix gatlingPosition;
		private Matrix mainRotation;
		private Matrix rotorRotation;
		private Matrix[] boneTransforms;
		private List<Fixture> geoms = new List<Fixture>(2);

		// Gatling
		private int gatlingSide = -1;
		/// <summary>
		/// Scales gatlingRelPosition: 1 keeps the gatling retracted at its full offset, 0 places it
		/// at the model origin, fully extended.
		/// </summary>
		private float gatlingOffsetValue = 1f;
		private Vector3 gatlingRelPosition = new Vector3(-1, 8, 0);

		public BossFortress(Model model, Texture2D texture, Vector3 position)
				: base(model, texture, position) {

			Type = EnemyType.BossFortress;
			Scale = Params.BOSS_FORTRESS_SCALE;
			RequestDistance = Params.BOSS_FORTRESS_REQUEST_WAYPOINT_DISTANCE;
			attackDistance = Params.BOSS_FORTRESS_MAX_ATTACK_DISTANCE;
			attackTimeSpanGatling = Params.BOSS_FORTRESS_FIRE_INTERVAL;
			attackTimeSpanMissile = Params.BOSS_FORTRESS_MISSILE_LAUNCH_INTERVAL;
			modeDurations = Params.BOSS_FORTRESS_ATTACK_MODES_DURATIONS;
			Speed = Params.BOSS_FORTRESS_SPEED;
			WayPointYOffset = new Vector2(0, Params.BOSS_FORTRESS_WAYPOINT_OFFSET);
			isBoss = true;

			random = new Random();

			// create vertices suited for bullet check
			List<Vertices> verticesList = CreateFortressVertices(new Vector2(position.X, position.Y));

			// create body
			body = BodyFactory.CreateCompoundPolygon(Physics.PhysicsWorld, verticesList, Params.BOSS_FORTRESS_MASS);
			// Fixture 0 comes from the first vertex set, the upper box, and its tag value 0 marks
			// the hull for OnCollision; fixture 1 is the lower trapezoid where the gatling sits.
			body.FixtureList[0].UserData = new PhysicsTag(ObjectType.Enemy, 0);
			body.FixtureList[1].UserData = new PhysicsTag(ObjectType.Enemy, 1f);

			foreach (Fixture fix in body.FixtureList) {
				fix.OnCollision += OnCollision;
			}
			body.Position = new Vector2(position.X, position.Y);
			body.IgnoreGravity = true;
			body.Enabled = false;
			body.Tag = "bossFortress";
			body.CollisionCategories = Params.CC_BOMBER;
			body.CollidesWith = Params.CWITH_BOMBER;

			// set mesh tag
			Model.Meshes[0].Tag = 1; // for gatling drawing

			// take bones of the model
			mainBone = Model.Bones["mainBone"];
			rotor1Bone = Model.Bones["rot1Bone"];
			rotor2Bone = Model.Bones["rot2Bone"];
			rotor3Bone = Model.Bones["rot3Bone"];
			rotor4Bone = Model.Bones["rot4Bone"];
			// The rest-pose transforms are cached so Draw can compose each frame's rotor spin with
			// the original pose instead of stacking rotations.
			mainTransform = mainBone.Transform;
			rotor1Transform = rotor1Bone.Transform;
			rotor2Transform = rotor2Bone.Transform;
			rotor3Transform = rotor3Bone.Transform;
			rotor4Transform = rotor4Bone.Transform;
			boneTransforms = new Matrix[Model.Bones.Count];
		}

		/// <summary>
		/// Builds two convex polygons shifted by translation and leaves fortVertices holding the
		/// second one. Both sets are listed clockwise, and Reverse makes them counter-clockwise.
		/// </summary>
		private List<Vertices> CreateFortressVertices(Vector2 translation) {
			List<Vertices> verticesList = new List<Vertices>();

			fortVertices = new Vertices();
			fortVertices.Add(new Vector2(-15 + translation.X, 15 + translation.Y));
			fortVertices.Add(new Vector2(-15 + translation.X, 35 + translation.Y));
			fortVertices.Add(new Vector2(15 + translation.X, 35 + translation.Y));
			fortVertices.Add(new Vector2(15 + translation.X, 15 + translation.Y));
			fortVertices.Reverse();
			verticesList.Add(fortVertices);

			fortVertices = new Vertices(); // next part of the body as vertices
			fortVertices.Add(new Vector2(13 + translation.X, 5 + translation.Y));
			fortVertices.Add(new Vector2(20 + translation.X, -10 + translation.Y));
			fortVertices.Add(new Vector2(-20 + translation.X, -10 + translation.Y));
			fortVertices.Add(new Vector2(-13 + translation.X, 5 + translation.Y));
			fortVertices.Reverse();
			verticesList.Add(fortVertices);

			return verticesList;
		}

		/// <summary>
		/// Player bullets return true so the contact is kept. Every other contact returns false and
		/// is ignored. For example, a bullet worth 8 that hits the lower fixture during Reload,
		/// GatlingUp or Missile takes 8 / 4 = 2 from Health.
		/// </summary>
		private bool OnCollision(Fixture geom1, Fixture geom2, FarseerPhysics.Dynamics.Contacts.Contact contact) {
			if (geom2.UserData.type == ObjectType.PlayerBullet) {
				// subfixture = 0 - main part
				if (geom1.UserData.userData == 0) {
					Health -= geom2.UserData.userData;
					killedByPlayer = true;
					hitByPlayer = Params.SHOW_HIT_FRAMES;
				} else {
					if (attackMode == AttackMode.GatlingDown || attackMode == AttackMode.GatlingShoot) {
						gatlingHealth -= geom2.UserData.userData;
						gatlingHit = Params.SHOW_HIT_FRAMES;
					} else {
						Health -= geom2.UserData.userData / 4; // fortress can still get some damage if it is open
						killedByPlayer = true;
						hitByPlayer = Params.SHOW_HIT_FRAMES;
					}
				}
				return true;
			}

			// A fortress that touches the player while falling switches to Exploding.
			if (State == EnStates.Dying && geom2.UserData.type == ObjectType.Player) {
				State = EnStates.Exploding;
			}

			return false;
		}

		public override void Update(float elapsed, ref Vector3 playerPosition, ref Vector3 playerSpeed) {
			if (State == EnStates.Dying) {
				body.IgnoreGravity = false;
				// Spin decays by 10% per update while the fortress falls.
				body.AngularVelocity *= 0.9f;
				Move(elapsed);
				return;
			}
			if (aggressiveMode) {
				MoveAggressive(elapsed, ref playerPosition);
			} else {
				MoveEscape(elapsed);
			}
			Attack(elapsed, ref playerPosition);
			// Rotation is forced back to zero every update so the fortress stays level while
			// alive.
			body.Rotation = 0;
		}

		private void Attack(float elapsed, ref Vector3 playerPosition) {
			modeDuration += elapsed * .001f;
			switch (attackMode) {
				case AttackMode.Reload: // reload will last for a time defined in config and then change to next mode
					if (modeDuration > modeDurations[0]) {
						attackMode = AttackMode.GatlingDown; // go to gatling down, it will last defined time
						modeDuration = 0;
					}
					break;
				case AttackMode.GatlingDown: // gatling opens
					gatlingOffsetValue -= elapsed / modeDurations[1] * .001f; // each frame offset of gatling is decreased by this value      
					if (modeDuration > modeDurations[1]) { // when this mode ends, begin to shoot from gatling
						gatlingOffsetValue = 0;
						attackMode = AttackMode.GatlingShoot;
						gatlingHealth = Params.BOSS_FORTRESS_GATLING_HEALTH;
						// The timer starts full, so the first shot comes one interval after the
						// gatling opens.
						timeSinceAttack = TimeSpan.FromSeconds(attackTimeSpanGatling);
						modeDuration = 0;
					}
					break;
				case AttackMode.GatlingShoot: // gatling is shooting            
					if (modeDuration > modeDurations[2] || gatlingHealth <= 0) {
						attackMode = AttackMode.GatlingUp;
						modeDuration = 0;                        
					} else {
						timeSinceAttack -= TimeSpan.FromMilliseconds(elapsed);
						if (timeSinceAttack <= TimeSpan.Zero) {
							attacks = true;
							// Shots alternate sides: gatlingSide -1 gives X - 8 and +1 gives X +
							// 20. random.Next(25) yields 0..24, so the vertical aim ranges from
							// -0.3 to -0.06.
							AttackOrigin = new Vector3(Position.X + 14 * gatlingSide + 6, Position.Y - 12, 0);
							AttackDirection = new Vector3(0.8f * gatlingSide, -0.3f + random.Next(25) * 0.01f, 0f);
							gatlingSide *= -1;
							timeSinceAttack = TimeSpan.FromSeconds(attackTimeSpanGatling);
						}
					}
					break;
				case AttackMode.GatlingUp: // gatling goes to the hangar and fortress closes
					gatlingOffsetValue += elapsed / modeDurations[3] * .001f;
					if (modeDuration > modeDurations[3]) {
						// Snaps to fully retracted to cancel any leftover from the per-frame
						// increments.
						gatlingOffsetValue = 1f;
						attackMode = AttackMode.Missile;
						timeSinceAttack = TimeSpan.FromSeconds(attackTimeSpanMissile);
						modeDuration = 0;
					}
					break;
				case AttackMode.Missile: // mode for missile launching
					if (modeDuration > modeDurations[4]) { // when this mode is over, reloading begins
						attackMode = AttackMode.Reload;
						modeDuration = 0;
						// The break skips firing on the frame the mode ends.
						break;
					}
					timeSinceAttack -= TimeSpan.FromMilliseconds(elapsed);
					if (timeSinceAttack <= TimeSpan.Zero) {
						attacks = true;
						AttackOrigin = new Vector3(Position.X, Position.Y, 0f);
						AttackDirection = Vector3.Up;
						timeSinceAttack = TimeSpan.FromSeconds(attackTimeSpanMissile);
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Returns to the start of the cycle with the gatling retracted. Timers and gatling health
		/// need no reset here because each is set on entering its mode.
		/// </summary>
		public void ResetState() {
			gatlingOffsetValue = 1f;
			attackMode = AttackMode.Reload;
			modeDuration = 0;
		}
		/// <summary>
		/// The new position blends 10% of a step toward the waypoint with 90% of the previous
		/// motion, which smooths turns. Only horizontal distance decides when the next waypoint is
		/// requested.
		/// </summary>
		private void MoveEscape(float elapsed) {
			Vector3 accelerate = new Vector3(0, 0, 0);
			// maintaining distance to next waypoint
			Vector3 desiredDirection = new Vector3(nextWayPoint, 0) - Position;
			if (desiredDirection.Length() > 0) {
				accelerate = Vector3.Normalize(desiredDirection) * Speed * elapsed;
			}

			body.Position = body.Position + 0.1f * new Vector2(accelerate.X, accelerate.Y) +
				0.9f * new Vector2(velocity.X, velocity.Y);

			// velocity is recomputed as the gap between the moved body and Position, and it feeds
			// the next frame's blend.
			velocity = new Vector3(body.Position, 0) - Position;
			body.LinearVelocity *= 0.5f;
			Move(elapsed);

			float dist = Math.Abs(body.Position.X - nextWayPoint.X);
			if (dist < RequestDistance) {
				RequestedWaypoint++;
				RequestWaypoint = true;
			}
		}

		/// <summary>
		/// playerDirection is negative when the fortress is more than 45 units left of the player.
		/// In that case horizontal acceleration is scaled up; for example, -145 gives a factor of
		/// 1.45. The 50/50 blend reacts faster than MoveEscape.
		/// </summary>
		private void MoveAggressive(float elapsed, ref Vector3 playerPosition) {
			Vector3 accelerate = new Vector3(0, 0, 0);
			// maintaining distance to next waypoint
			Vector3 desiredDirection = new Vector3(nextWayPoint, 0) - Position;
			float playerDirection = Position.X - playerPosition.X + 45;
			if (desiredDirection.Length() > 0) {
				accelerate = Vector3.Normalize(desiredDirection) * Speed * elapsed;
			}
			if (playerDirection < 0) {
				accelerate.X *= -playerDirection * .01f;
			}

			body.Position = body.Position + 0.5f * new Vector2(accelerate.X, accelerate.Y) +
				0.5f * new Vector2(velocity.X, velocity.Y);

			velocity = new Vector3(body.Position, 0) - Position;
			body.LinearVelocity *= 0.5f;
			Move(elapsed);

			// If the waypoint lies on the side away from the point 45 units left of the player, a
			// new waypoint is requested at once. Otherwise one is requested only on arrival. The
			// index steps down when the fortress is right of that point and up when it is not.
			if (Math.Sign(desiredDirection.X) == Math.Sign(playerDirection)) {
				if (playerDirection > 0) {
					RequestedWaypoint--;
				} else {
					RequestedWaypoint++;
				}
				RequestWaypoint = true;
			} else {
				float dist = Math.Abs(body.Position.X - nextWayPoint.X);
				if (dist < RequestDistance) {
					if (playerDirection > 0) {
						RequestedWaypoint--;
					} else {
						RequestedWaypoint++;
					}
					RequestWaypoint = true;
				}
			}
		}

		public override void Draw(Effect effect) {
			// The whole model is lowered 10 units; the gatling's world matrix applies the same
			// shift so both stay aligned.
			Model.Root.Transform = World * Matrix.CreateTranslation(0, -10, 0); // to properly position fortress model
			rotorRotation = Matrix.CreateRotationX(rotorRotationValue);
			// One radian per Draw call, so rotor speed follows the draw rate.
			rotorRotationValue += 1;

			// bones update
			mainBone.Transform = mainTransform;
			rotor1Bone.Transform = rotorRotation * rotor1Transform;
			rotor2Bone.Transform = rotorRotation * rotor2Transform;
			rotor3Bone.Transform = rotorRotation * rotor3Transform;
			rotor4Bone.Transform = rotorRotation * rotor4Transform;
			// gatling transform
			gatlingPosition = Matrix.CreateTranslation(gatlingOffsetValue * gatlingRelPosition)
							* Matrix.CreateScale(3.5f) * World * Matrix.CreateTranslation(0, -10, 0);

			// Must run after the bone assignments above so the meshes pick up this frame's rotor
			// rotation.
			Model.CopyAbsoluteBoneTransformsTo(boneTransforms);

			effect.Parameters["ColorMap"].SetValue(Texture);

			foreach (ModelMesh modelMesh in Model.Meshes) {
				// Only the first mesh has a tag, set in the constructor. It gets the gatling
				// matrix: its offset is applied before the 3.5 scale, so at offset 1 it sits at
				// (-3.5, 28, 0) before World.
				if (modelMesh.Tag != null) { // this is Gatling, it needs specific transform
					// An ambient value of 1 is normal lighting. While hit counters run, values
					// such as 3 * 100 + 1 = 301 make the part flash bright.
					effect.Parameters["AmbientColor"].SetValue((float)gatlingHit * 100 + 1);
					effect.Parameters["World"].SetValue(gatlingPosition);
				} else {
					effect.Parameters["AmbientColor"].SetValue((float)hitByPlayer * 100 + 1);
					effect.Parameters["World"].SetValue(boneTransforms[modelMesh.ParentBone.Index]);
				}
				foreach (ModelMeshPart meshPart in modelMesh.MeshParts) {
					meshPart.Effect = effect;
				}
				modelMesh.Draw();
			}

			// decrease hit counter
			if (hitByPlayer > 0) hitByPlayer--; 
			// Counters drop once per Draw, so a flash lasts SHOW_HIT_FRAMES drawn frames.
			if(gatlingHit > 0) gatlingHit--;
		}
	}
}
