// Placeholder models: Models/*.xnb, a box per mesh, carrying the bone names, hierarchy and mesh order the game
// looks up; every part has a BasicEffect (the game replaces it when it draws) and position, normal and texcoord.
using System.IO;
using System.Linq;

static class Models
{
    // Model, bones ("name>parent index"; the first is the root), meshes ("name@bone index:half size").
    static readonly (string Name, string Bones, string Meshes)[] All =
    {
        ("anim", "mainBone armBone>0", "bike@0:70 arm@1:20"),
        ("bikeEnemy", "mainBone armBone>0", "bike@0:70 arm@1:20"),
        ("tank", "bone_chassis bone_turret>0 bone_pipe>1", "chassis@0:50 turret@1:30 pipe@2:15"),
        ("mgheli", "Mainbone RotorBone>0 tailBone>0", "body@0:1.2 rotor@1:0.6 tail@2:0.4"),
        ("helicopter3", "Mainbone RotorBone>0 tailBone>0", "body@0:20 rotor@1:10 tail@2:6"),
        // Mesh 0 is the gatling (drawn without bones); mainBone is a child of the root.
        ("fortress", "root mainBone>0 rot1Bone>0 rot2Bone>0 rot3Bone>0 rot4Bone>0", "gatling@0:5 hull@1:60"),
        ("a10", "root", "a10@0:42"), ("bomber", "root", "bomber@0:4"), ("mine", "root", "mine@0:40"),
        ("observatory", "root", "observatory@0:100"), ("missile", "root", "missile@0:25"),
        ("warehouse", "root", "warehouse@0:30"), ("cannonball", "root", "cannonball@0:1"), ("bomb", "root", "bomb@0:1"),
        ("gapsign", "root", "gapsign@0:50"), ("minesign", "root", "minesign@0:50"), ("scrap1", "root", "scrap1@0:100"),
        ("scrap2", "root", "scrap2@0:70"), ("scrap1small", "root", "scrap1small@0:40"), ("muzzle", "root", "muzzle@0:50"),
    };

    public static void Write(string outputDir)
    {
        string[] readers = { "ModelReader", "StringReader", "VertexBufferReader", "VertexDeclarationReader", "IndexBufferReader", "BasicEffectReader" };
        foreach (var model in All)
        {
            var bones = model.Bones.Split(' ').Select(b => b.Split('>')).ToArray();
            var meshes = model.Meshes.Split(' ').Select(m => m.Split('@', ':')).ToArray();
            Program.WriteXnb(Path.Combine(outputDir, "Models", model.Name + ".xnb"), readers, 3, w =>
            {
                w.Write7BitEncodedInt(1);
                w.Write((uint)bones.Length);
                foreach (var bone in bones)
                {
                    w.Write7BitEncodedInt(2);
                    w.Write(bone[0]);
                    for (int i = 0; i < 16; i++)
                        w.Write(i % 5 == 0 ? 1f : 0f);
                }
                for (int i = 0; i < bones.Length; i++)
                {
                    w.Write((byte)(bones[i].Length > 1 ? int.Parse(bones[i][1]) + 1 : 0));
                    var children = Enumerable.Range(0, bones.Length).Where(c => bones[c].Length > 1 && int.Parse(bones[c][1]) == i).ToArray();
                    w.Write((uint)children.Length);
                    foreach (int c in children)
                        w.Write((byte)(c + 1));
                }
                w.Write(meshes.Length);
                for (int i = 0; i < meshes.Length; i++)
                {
                    w.Write7BitEncodedInt(2);
                    w.Write(meshes[i][0]);
                    w.Write((byte)(int.Parse(meshes[i][1]) + 1));
                    w.Write(0f); w.Write(0f); w.Write(0f); w.Write(float.Parse(meshes[i][2], System.Globalization.CultureInfo.InvariantCulture) * 1.8f);
                    w.Write7BitEncodedInt(0);
                    // One part: 24 vertices from i * 24, 12 triangles; shared vertex buffer, index buffer and effect.
                    w.Write(1); w.Write(i * 24); w.Write(24); w.Write(0); w.Write(12);
                    w.Write7BitEncodedInt(0);
                    w.Write7BitEncodedInt(1); w.Write7BitEncodedInt(2); w.Write7BitEncodedInt(3);
                }
                w.Write((byte)1);
                w.Write7BitEncodedInt(0);

                // Shared 1: the vertex buffer (VertexPositionNormalTexture), a box per mesh.
                w.Write7BitEncodedInt(3);
                w.Write(32); w.Write(3);
                w.Write(0); w.Write(2); w.Write(0); w.Write(0);
                w.Write(12); w.Write(2); w.Write(3); w.Write(0);
                w.Write(24); w.Write(1); w.Write(2); w.Write(0);
                w.Write((uint)(meshes.Length * 24));
                foreach (var mesh in meshes)
                    Box(w, float.Parse(mesh[2], System.Globalization.CultureInfo.InvariantCulture));
                // Shared 2: 16-bit indices, clockwise seen from outside.
                w.Write7BitEncodedInt(5);
                w.Write(true); w.Write(72);
                for (int f = 0; f < 6; f++)
                    foreach (int k in f < 3 ? new[] { 0, 2, 1, 0, 3, 2 } : new[] { 0, 1, 2, 0, 2, 3 })
                        w.Write((short)(f * 4 + k));
                // Shared 3: a white BasicEffect without texture.
                w.Write7BitEncodedInt(6);
                w.Write("");
                foreach (float v in new[] { 1f, 1, 1, 0, 0, 0, 0, 0, 0, 16, 1 })
                    w.Write(v);
                w.Write(false);
            });
        }
    }

    /// <summary>
    /// Writes the 24 vertices of a box of the given half size: four per face, texcoords 0..1.
    /// </summary>
    static void Box(BinaryWriter w, float half)
    {
        for (int f = 0; f < 6; f++)
        {
            var normal = new float[3];
            normal[f % 3] = f < 3 ? 1 : -1;
            for (int c = 0; c < 4; c++)
            {
                float u = c == 1 || c == 2 ? 1 : 0, v = c >= 2 ? 1 : 0;
                var p = new float[3];
                p[f % 3] = normal[f % 3] * half;
                p[(f + 1) % 3] = (u * 2 - 1) * half;
                p[(f + 2) % 3] = (v * 2 - 1) * half;
                foreach (float x in p.Concat(normal))
                    w.Write(x);
                w.Write(u); w.Write(v);
            }
        }
    }
}
