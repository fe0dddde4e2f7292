/*
 * Machine-gun helicopter: it takes its scale, request distance, attack range and fire interval
 * from Params and keeps the base flight logic. Attack only describes a shot by raising attacks and
 * setting AttackOrigin and AttackDirection for other code to use. Draw matches the base but turns
 * the main bone about X and the rotor about Y.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics;

namespace Motoblast
{
    class MGHelicopterEnemy : HelicopterEnemy
    {
        //mira ballistica de aire.
        private Vector3  attackDisplacement = new Vector3(40.0f, 8.0f, 0.0f);

        public MGHelicopterEnemy(Model model, Texture2D texture, Vector3 position)
            : base (model, texture, position)
        {
            Type = EnemyType.MGHelicopter;

            Scale = Params.MG_HELICOPTER_SCALE;

            //request parameters
            this.RequestDistance = Params.MG_HELICOPTER_REQUEST_WAYPOINT_DISTANCE;

            //parámetros de ataque
            attackDistance = Params.MG_HELICOPTER_MAX_ATTACK_DISTANCE;
            attackTimeSpan = Params.MG_HELICOPTER_FIRE_INTERVAL;
        }


        public override void Attack(ref Vector3 playerPosition, ref Vector3 playerSpeed)
        {
            // Sets the flag only; it is not cleared here.
            this.attacks = true;
            //set attack values
            if (heliState == HeliState.Left)
            {
                // The muzzle is 12 units ahead in the direction of travel and 5 below; the else
                // branch only runs for Right, since Update attacks only in Left or Right.
                AttackOrigin = new Vector3(Position.X - 12, Position.Y - 5, 0);
            }
            else
            {
                AttackOrigin = new Vector3(Position.X + 12, Position.Y - 5, 0);
            }

            // The lead along the player's speed is 150*magazine - 300, so a burst sweeps from
            // behind to ahead of the player: -300 on the first shot, 0 on the third, 750 on the
            // eighth.
            AttackDirection = (playerPosition + (playerSpeed * (150 * magazine - 300))) - Position + attackDisplacement;

            // Skips normalizing a zero vector, otherwise scales the direction to length 3.
            if (AttackDirection.LengthSquared() > 0.0f)
                AttackDirection = Vector3.Normalize (AttackDirection) * 3;
        }

        public override void Draw(Effect effect)
        {
            //propagate world transform down to bone transforms
            Model.Root.Transform = this.World; 
            // Differs from the base Draw: the turn is about X and the main rotor spins about Y.
            Matrix helicopterTransform = Matrix.CreateRotationY(helicopterYRotationValue) * Matrix.CreateRotationX(helicopterZRotationValue);
            Matrix rotorTransform = Matrix.CreateRotationY(mainRotorRotationValue);
            Matrix tailTransform = Matrix.CreateRotationZ(tailRotorRotationValue);
            this.mainBone.Transform = helicopterTransform * this.mainTransform * this.World;
            this.rotorBone.Transform = rotorTransform * this.rotorTransform;
            this.tailBone.Transform = tailTransform * this.tailTransform;
            Model.CopyAbsoluteBoneTransformsTo(boneTransforms); //gives final absolute bone position to meshes

            if (this.hitByPlayer-- > 0)
                effect.Parameters["AmbientColor"].SetValue(100.0f);

            else
                effect.Parameters["AmbientColor"].SetValue(1.0f);
           
            effect.Parameters["ColorMap"].SetValue(Texture);

            foreach (ModelMesh mesh in Model.Meshes)
            {
                effect.Parameters["World"].SetValue(boneTransforms[mesh.ParentBone.Index]);
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    meshPart.Effect = effect;
                }
                mesh.Draw();
            }
        } 
    }
}
