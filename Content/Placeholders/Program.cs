// Placeholder tool: writes the content the builder can't make here (models, effects, sound banks) into the game's
// output Content folder. Usage: Placeholders <Content source dir> <output Content dir>. The game's build runs it.
using System;
using System.IO;

static class Program
{
    static void Main(string[] args)
    {
        Models.Write(args[1]);
        Effects.Write(args[1]);
        Sounds.Write(args[0], args[1]);
    }

    /// <summary>
    /// Writes an uncompressed DesktopGL xnb: header, type readers, shared resource count, then the body.
    /// </summary>
    public static void WriteXnb(string path, string[] readers, int sharedResources, Action<BinaryWriter> body)
    {
        var data = new MemoryStream();
        var w = new BinaryWriter(data);
        w.Write7BitEncodedInt(readers.Length);
        foreach (string reader in readers)
        {
            w.Write("Microsoft.Xna.Framework.Content." + reader + ", MonoGame.Framework, Version=3.8.3.0, Culture=neutral, PublicKeyToken=null");
            w.Write(0);
        }
        w.Write7BitEncodedInt(sharedResources);
        body(w);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using var file = new BinaryWriter(File.Create(path));
        file.Write("XNBd"u8);
        file.Write((byte)5);
        file.Write((byte)0);
        file.Write((int)data.Length + 10);
        file.Write(data.ToArray());
    }
}
