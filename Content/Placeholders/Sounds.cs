// Placeholder XACT banks: Sounds/motoblast.xgs (categories, 3D cue variables), .xwb (one silent wave) and
// .xsb (a silent cue for every name the game plays), in the layout MonoGame's AudioEngine, WaveBank and SoundBank read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

static class Sounds
{
    // Category indices: Default 0, Music 1, MenuMusic 2, Dialog 3.
    static readonly string[] Categories = { "Default", "Music", "MenuMusic", "Dialog" };
    static readonly string[] Effects = { "playershot", "menuenter", "menuchoose", "menuleave", "uierror", "motobikeStart",
        "motobikeAccSucc", "nitro", "replenish", "bulletExplode", "bombExplode", "playerFire", "planedie", "helicopterdie",
        "tankExplode", "mineExplode", "planeCrash", "planeExplode", "tankFire", "rocketlaunch" };
    // Stopped by the code later, so they loop.
    static readonly string[] Loops = { "motobikeAccFull", "planeFly", "rocket_fly", "helicopter_fly", "enemybike" };
    const string Bank = "motoblast";
    const int WaveBytes = 882; // 20 ms of 16-bit mono PCM at 22050 Hz

    public static void Write(string sourceDir, string outputDir)
    {
        var cues = new List<(string Name, int Category, bool Loop)>();
        cues.AddRange(Effects.Select(n => (n, 0, false)));
        cues.AddRange(Loops.Select(n => (n, 0, true)));
        cues.AddRange(new[] { ("crabsong", 1, true), ("musicpulse", 1, true), ("missionwon", 1, false), ("menumusic", 2, true) });
        // Voices: the numbered one-shots and every dialog id DialogState plays.
        var dialogs = XDocument.Load(Path.Combine(sourceDir, "Dialogs", "dialogs.xml")).Element("dialogfile").Descendants("dialog");
        var voices = new[] { "2003", "2204", "2300", "2301", "2501" }.Concat(dialogs.Select(d => int.Parse(d.Attribute("id").Value).ToString()));
        cues.AddRange(voices.Distinct().Select(n => (n, 3, false)));
        string dir = Path.Combine(outputDir, "Sounds");
        Directory.CreateDirectory(dir);
        File.WriteAllBytes(Path.Combine(dir, Bank + ".xgs"), Settings());
        File.WriteAllBytes(Path.Combine(dir, Bank + ".xwb"), Waves());
        File.WriteAllBytes(Path.Combine(dir, Bank + ".xsb"), SoundBank(cues));
    }

    // Header, the categories, and the cue variables Cue.Apply3D sets (public, per cue, reserved).
    static byte[] Settings() => Build(w =>
    {
        string[] variables = { "Distance", "OrientationAngle" };
        int categories = 77, vars = categories + 10 * Categories.Length, names = vars + 13 * variables.Length;
        w.Write(0x46534758u); // "XGSF"
        w.Write((ushort)46); w.Write((ushort)42); w.Write((ushort)0); w.Write(0L); w.Write((byte)1);
        foreach (int n in new[] { Categories.Length, variables.Length, 0, 0, 0, 0, 0 }) w.Write((ushort)n);
        foreach (int n in new[] { categories, vars, 0, 0, 0, 0, names, names + Categories.Sum(c => c.Length + 1), 0, 0, 0 }) w.Write(n);
        foreach (string c in Categories)
        {
            // No instance limit, no fades, no parent, 0 dB, public.
            w.Write((byte)255); w.Write(0u); w.Write((byte)0); w.Write((ushort)0xFFFF); w.Write((byte)180); w.Write((byte)2);
        }
        foreach (float max in new[] { float.MaxValue, 180f })
        {
            w.Write((byte)13); w.Write(0f); w.Write(0f); w.Write(max);
        }
        foreach (string s in Categories.Concat(variables)) w.Write(Name(s, s.Length + 1));
    });

    // Version 46: header with five segments (bank data, entries, seek tables, names, wave data), one silent wave.
    static byte[] Waves() => Build(w =>
    {
        w.Write(Encoding.ASCII.GetBytes("WBND"));
        foreach (int n in new[] { 46, 44, 52, 84, 136, 24, 0, 0, 0, 0, 160, WaveBytes }) w.Write(n);
        w.Write(0); w.Write(1); w.Write(Name(Bank, 64)); w.Write(24); w.Write(64); w.Write(4);
        // Entry: duration, format (PCM, mono, 22050 Hz, block align 2, 16-bit), offset, length, no loop region.
        foreach (int n in new[] { (WaveBytes / 2) << 4, 1 << 2 | 22050 << 5 | 2 << 23 | 1 << 31, 0, WaveBytes, 0, 0 }) w.Write(n);
        w.Write(new byte[WaveBytes]);
    });

    // One simple cue per name; its sound has one clip with one event playing wave 0 (loop count 255 loops it).
    static byte[] SoundBank(List<(string Name, int Category, bool Loop)> cues) => Build(w =>
    {
        int names = 74 + 64, length = cues.Sum(c => c.Name.Length + 1), table = names + length, sounds = table + 5 * cues.Count;
        w.Write(0x4B424453u); // "SDBK"
        w.Write((ushort)46); w.Write((ushort)43); w.Write((ushort)0); w.Write(0L); w.Write((byte)1);
        foreach (int n in new[] { cues.Count, 0, 0, cues.Count }) w.Write((ushort)n);
        w.Write((byte)1); w.Write((ushort)cues.Count); w.Write((ushort)length); w.Write((ushort)0);
        foreach (int n in new[] { table, 0, names, 0, 0, 0, 74, 0, 0, sounds }) w.Write(n);
        w.Write(Name(Bank, 64));
        foreach (var c in cues) w.Write(Name(c.Name, c.Name.Length + 1));
        for (int i = 0; i < cues.Count; i++)
        {
            w.Write((byte)0); w.Write(sounds + 36 * i);
        }
        for (int i = 0; i < cues.Count; i++)
        {
            // Sound (complex, category, 0 dB, pitch, priority, size, one clip), clip (0 dB, events, no filter), event.
            w.Write((byte)1); w.Write((ushort)cues[i].Category); w.Write((byte)180); w.Write((short)0); w.Write((byte)0); w.Write((ushort)19); w.Write((byte)1);
            w.Write((byte)180); w.Write(sounds + 36 * i + 19); w.Write(0u);
            w.Write((byte)1); w.Write(1u); w.Write(0u); w.Write((ushort)0); w.Write((byte)0); w.Write((byte)(cues[i].Loop ? 255 : 0)); w.Write(0u);
        }
    });

    static byte[] Name(string s, int size)
    {
        var bytes = new byte[size];
        Encoding.ASCII.GetBytes(s).CopyTo(bytes, 0);
        return bytes;
    }

    static byte[] Build(Action<BinaryWriter> write)
    {
        var stream = new MemoryStream();
        using (var w = new BinaryWriter(stream)) write(w);
        return stream.ToArray();
    }
}
