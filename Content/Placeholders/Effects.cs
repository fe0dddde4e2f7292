// Placeholder effects: Effects/*.xnb holding MGFX version 10 for OpenGL, with GLSL shaders that draw plainly (textured,
// scaled by AmbientColor) and exactly the parameters and techniques the game sets and selects.
using System;
using System.IO;
using System.Linq;
using System.Text;

/// <summary>
/// Write declares every effect's parameters, constants and shaders and passes each one to Effect,
/// which serializes one file. The GLSL strings below are shader bodies; Effect prefixes each with a
/// precision header, and gives pixel bodies their uniform, sampler and varying declarations too.
/// </summary>
static class Effects
{
    /// <summary>
    /// Ends every vertex shader and closes its main. It flips y by posFixup.y, shifts xy by
    /// posFixup.zw scaled by w, and remaps z from 0..w to -w..w, the OpenGL clip range.
    /// </summary>
    const string Fixup = "gl_Position.y = gl_Position.y * posFixup.y; gl_Position.xy += posFixup.zw * gl_Position.ww; gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;\n}\n";
    /// <summary>
    /// Builds a mat4 from four consecutive vec4 constants, so a matrix at byte offset 64·k is read
    /// as M(4·k); for example, View at offset 64 is M(4).
    /// </summary>
    const string Matrix = "#define M(i) mat4(vs_uniforms_vec4[i], vs_uniforms_vec4[i + 1], vs_uniforms_vec4[i + 2], vs_uniforms_vec4[i + 3])\n";

    // World, View, Projection; passes the texcoord, and the world normal with depth (for NormalDepth).
    const string MeshVs = "uniform vec4 vs_uniforms_vec4[12];\nuniform vec4 posFixup;\n" + Matrix +
        "attribute vec4 vs_v0;\nattribute vec4 vs_v1;\nattribute vec4 vs_v2;\nvarying vec4 vTexCoord0;\nvarying vec4 vTexCoord1;\n" +
        "void main()\n{\n\tgl_Position = vs_v0 * M(0) * M(4) * M(8);\n\tvTexCoord0 = vs_v2;\n" +
        "\tvTexCoord1 = vec4(normalize((vec4(vs_v1.xyz, 0.0) * M(0)).xyz), gl_Position.z / gl_Position.w);\n\t" + Fixup;
    /// <summary>
    /// Usages are MonoGame VertexElementUsage values (Position 0, TextureCoordinate 2, Normal 3).
    /// Entry i becomes attribute vs_v{i}, so position lands in vs_v0, the normal in vs_v1 and the
    /// texcoord in vs_v2, as MeshVs reads them. World, View and Projection fill
    /// vs_uniforms_vec4[0..11] as M(0), M(4) and M(8).
    /// </summary>
    static readonly (int Usage, int Index)[] MeshInput = { (0, 0), (3, 0), (2, 0) };

    // The particles of the XNA Particles3D design: parameters in vs_uniforms_vec4 in the order of the effect's list.
    const string ParticleVs = "uniform vec4 vs_uniforms_vec4[19];\nuniform vec4 posFixup;\n" + Matrix +
        "#define U(i) vs_uniforms_vec4[i]\n" +
        "attribute vec4 vs_v0;\nattribute vec4 vs_v1;\nattribute vec4 vs_v2;\nattribute vec4 vs_v3;\nattribute vec4 vs_v4;\n" +
        "varying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\nvoid main()\n{\n" +
        "\tfloat age = (U(9).x - vs_v4.x) * (1.0 + U(11).x * vs_v3.x);\n" +
        "\tfloat n = clamp(age / U(10).x, 0.0, 1.0);\n" +
        "\tfloat speed = length(vs_v2.xyz);\n" +
        "\tvec3 dir = speed > 0.0 ? vs_v2.xyz / speed : vec3(0.0);\n" +
        "\tfloat travelled = (speed * n + speed * (U(13).x - 1.0) * n * n / 2.0) * U(10).x;\n" +
        "\tvec3 pos = vs_v1.xyz + dir * travelled + U(12).xyz * age * age / 2.0;\n" +
        "\tgl_Position = vec4(pos, 1.0) * M(0) * M(4);\n" +
        "\tfloat size = mix(mix(U(17).x, U(17).y, vs_v3.y), mix(U(18).x, U(18).y, vs_v3.y), n) * U(5).y;\n" +
        "\tfloat angle = mix(U(16).x, U(16).y, vs_v3.w) * age;\n" +
        "\tvec2 corner = vs_v0.xy * mat2(cos(angle), -sin(angle), sin(angle), cos(angle));\n" +
        "\tgl_Position.xy += corner * size * U(8).xy;\n" +
        "\tvFrontColor = mix(U(14), U(15), vs_v3.z);\n" +
        "\tvFrontColor.a *= n * (1.0 - n) * (1.0 - n) * 6.7;\n" +
        "\tvTexCoord0 = vec4((vs_v0.xy + 1.0) / 2.0, 0.0, 0.0);\n\t" + Fixup;
    /// <summary>
    /// vs_v0 is position 0 (the quad corner, -1..1) and vs_v1 is position 1 (the start point).
    /// vs_v2 is the normal (velocity), vs_v3 the color (four random values) and vs_v4 the texcoord
    /// (birth time in x). Speed falls linearly from speed to speed·EndVelocity over the particle's
    /// life. With speed 10, EndVelocity 0, Duration 2 and n = 1, travelled is (10 + 10·(−1)·1/2)·2
    /// = 10. The rotated corner is added in clip space after View and Projection, and its size is
    /// scaled by the y of Projection's second vec4, U(5).
    /// </summary>
    static readonly (int Usage, int Index)[] ParticleInput = { (0, 0), (0, 1), (3, 0), (1, 0), (2, 0) };

    // Pixel shaders; the SpriteBatch ones read SpriteBatch's varyings (vFrontColor, vTexCoord0) and s0.
    const string TexturedPs = "void main()\n{\n\tvec4 c = texture2D(ps_s0, vTexCoord0.xy);\n\tgl_FragColor = vec4(c.rgb * ps_uniforms_vec4[0].x, c.a);\n}\n";
    /// <summary>
    /// ps_uniforms_vec4[0] is AmbientColor and [1] is LightDiffuseColor, in the order of the pixel
    /// constant list given in Write. The diffuse color tints the ambient-scaled texel, alpha
    /// included.
    /// </summary>
    const string NormalMappingPs = "void main()\n{\n\tvec4 c = texture2D(ps_s0, vTexCoord0.xy);\n\tgl_FragColor = vec4(c.rgb * ps_uniforms_vec4[0].x, c.a) * ps_uniforms_vec4[1];\n}\n";
    /// <summary>
    /// textureEnabled is the second pixel constant: 0 gives white, 1 gives the texture, and values
    /// in between blend the two. Alpha is forced to 1.
    /// </summary>
    const string ToonPs = "void main()\n{\n\tvec4 c = mix(vec4(1.0), texture2D(ps_s0, vTexCoord0.xy), ps_uniforms_vec4[1].x);\n\tgl_FragColor = vec4(c.rgb * ps_uniforms_vec4[0].x, 1.0);\n}\n";
    /// <summary>
    /// Packs the world normal from -1..1 into 0..1 color and keeps MeshVs's depth in alpha. The
    /// EdgeDetect shader later reads this through normalDepthTexture.
    /// </summary>
    const string NormalDepthPs = "void main()\n{\n\tgl_FragColor = vec4(vTexCoord1.xyz * 0.5 + 0.5, vTexCoord1.w);\n}\n";
    // Background where the toon scene is empty, the toon scene with normal/depth edges darkened where it is not.
    const string EdgeDetectPs = "void main()\n{\n\tvec2 uv = vTexCoord0.xy;\n\tvec2 d = ps_uniforms_vec4[0].x / ps_uniforms_vec4[2].xy;\n" +
        "\tvec4 diff = abs(texture2D(ps_s1, uv - d) - texture2D(ps_s1, uv + d)) + abs(texture2D(ps_s1, uv + vec2(d.x, -d.y)) - texture2D(ps_s1, uv + vec2(-d.x, d.y)));\n" +
        "\tfloat edge = clamp((diff.x + diff.y + diff.z + diff.w) * ps_uniforms_vec4[1].x, 0.0, 1.0);\n" +
        "\tvec4 scene = texture2D(ps_s0, uv);\n" +
        "\tgl_FragColor = vec4(mix(texture2D(ps_s2, uv).rgb, scene.rgb * (1.0 - edge), scene.a), 1.0);\n}\n";
    /// <summary>
    /// Five taps in a cross, weighted 0.4 + 4 × 0.15 = 1.0, so flat areas keep their brightness.
    /// Offsets are in texture coordinates (0.003 across, 0.005 down), and the result is tinted by
    /// the SpriteBatch vertex color.
    /// </summary>
    const string BlurPs = "void main()\n{\n\tvec2 uv = vTexCoord0.xy;\n" +
        "\tvec4 c = texture2D(ps_s0, uv) * 0.4 + (texture2D(ps_s0, uv + vec2(0.003, 0.0)) + texture2D(ps_s0, uv - vec2(0.003, 0.0))" +
        " + texture2D(ps_s0, uv + vec2(0.0, 0.005)) + texture2D(ps_s0, uv - vec2(0.0, 0.005))) * 0.15;\n\tgl_FragColor = c * vFrontColor;\n}\n";
    /// <summary>
    /// ParticleVs fades alpha by n(1−n)²·6.7. That is 0 at birth and at the end, and peaks near
    /// 0.99 at n = 1/3, since (1/3)(4/9)·6.7 ≈ 0.99.
    /// </summary>
    const string ParticlePs = "void main()\n{\n\tgl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;\n}\n";

    public static void Write(string outputDir)
    {
        // An empty input list is what marks a shader as a pixel shader in Effect.
        var none = new (int, int)[0];
        // Name, parameters ("name:type"), vertex and pixel constants (parameter names), shaders (vertex input, GLSL,
        // sampler parameters for s0, s1, ...), techniques ("name:vertex shader:pixel shader", -1 = none), Wrap sampling.
        Effect(outputDir, "AmbientTexture", "World:M View:M Projection:M AmbientColor:f ColorMap:t", "World View Projection", "AmbientColor",
            new[] { (MeshInput, MeshVs, ""), (none, TexturedPs, "ColorMap") }, "AmbientTexture:0:1", true);
        Effect(outputDir, "NormalMapping", "LightPosition:v3 World:M AmbientColor:f ColorMap:t NormalMap:t LightDiffuseColor:v4 View:M Projection:M",
            "World View Projection", "AmbientColor LightDiffuseColor",
            new[] { (MeshInput, MeshVs, ""), (none, NormalMappingPs, "ColorMap") }, "NormalMapping:0:1", false);
        // Both techniques reuse vertex shader 0; the numbers in a technique string are indices
        // into the shaders array.
        Effect(outputDir, "ToonEffect", "textureEnabled:b View:M Projection:M AmbientColor:f World:M ColorMap:t", "World View Projection", "AmbientColor textureEnabled",
            new[] { (MeshInput, MeshVs, ""), (none, NormalDepthPs, ""), (none, ToonPs, "ColorMap") }, "NormalDepth:0:1 Toon:0:2", false);
        // Texture is the SpriteBatch texture's parameter (s0), as in MonoGame's SpriteEffect.
        Effect(outputDir, "PostProcess", "edgeWidth:i edgeIntensity:i screenResolution:v2 normalDepthTexture:t bgTexture:t Texture:t", "", "edgeWidth edgeIntensity screenResolution",
            new[] { (none, EdgeDetectPs, "Texture normalDepthTexture bgTexture") }, "EdgeDetect:-1:0", false);
        Effect(outputDir, "Blurring", "Texture:t", "", "", new[] { (none, BlurPs, "Texture") }, "Blur:-1:0", false);
        const string particleParams = "View:M Projection:M ViewportScale:v2 CurrentTime:f Duration:f DurationRandomness:f Gravity:v3 EndVelocity:f MinColor:v4 MaxColor:v4 RotateSpeed:v2 StartSize:v2 EndSize:v2";
        // The vertex constants are all particle parameter names in order. View and Projection take
        // vec4s 0..7 and ViewportScale through EndSize take 8..18, nineteen in all, matching U(i)
        // and vs_uniforms_vec4[19]. Texture comes after them and is not a constant.
        Effect(outputDir, "ParticleEffect", particleParams + " Texture:t", string.Join(" ", particleParams.Split(' ').Select(p => p.Split(':')[0])), "",
            new[] { (ParticleInput, ParticleVs, ""), (none, ParticlePs, "Texture") }, "Particles:0:1", false);
    }

    /// <summary>
    /// Writes one effect as an EffectReader xnb around MGFX: constant buffers, shaders, parameters, techniques.
    /// </summary>
    static void Effect(string outputDir, string name, string parameters, string vsConstants, string psConstants,
        ((int Usage, int Index)[] Input, string Glsl, string Samplers)[] shaders, string techniques, bool wrap)
    {
        // Each entry becomes [name, type], and its array position is the parameter index the file
        // uses everywhere below.
        var parms = parameters.Split(' ').Select(p => p.Split(':')).ToArray();
        // Returns -1 for a name not in the list, and the offset step then throws on parms[-1].
        int Index(string p) => Array.FindIndex(parms, q => q[0] == p);
        // Empty lists are dropped, so buffer indices shift. For PostProcess, the pixel buffer is
        // index 0, and the usage step below relies on this order.
        var buffers = new[] { ("vs_uniforms_vec4", vsConstants), ("ps_uniforms_vec4", psConstants) }.Where(b => b.Item2 != "").ToArray();
        var body = new MemoryStream();
        var w = new BinaryWriter(body);

        w.Write(buffers.Length);
        foreach (var (bufferName, constants) in buffers)
        {
            var names = constants.Split(' ');
            int offset = 0;
            // A matrix takes 64 bytes and anything else 16. For example, World, View and
            // Projection get offsets 0, 64 and 128, a total of 192 bytes (12 vec4). ToArray runs
            // the lambda now, so offset holds that total when the buffer size is written.
            var offsets = names.Select(c => { int o = offset; offset += parms[Index(c)][1] == "M" ? 64 : 16; return o; }).ToArray();
            w.Write(bufferName);
            w.Write((short)offset);
            w.Write(names.Length);
            for (int i = 0; i < names.Length; i++)
            {
                w.Write(Index(names[i]));
                w.Write((ushort)offsets[i]);
            }
        }

        w.Write(shaders.Length);
        foreach (var shader in shaders)
        {
            bool vertex = shader.Input.Length > 0;
            // An empty sampler string gives no samplers rather than one empty name.
            var samplers = shader.Samplers.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var glsl = new StringBuilder("#ifdef GL_ES\nprecision highp float;\nprecision mediump int;\n#endif\n\n");
            // Vertex GLSL strings declare their own uniforms and varyings, but pixel bodies get
            // them here. That means one vec4 per pixel constant, one ps_s{i} per sampler, and all
            // three varyings.
            if (!vertex)
            {
                if (psConstants != "")
                    glsl.Append($"uniform vec4 ps_uniforms_vec4[{psConstants.Split(' ').Length}];\n");
                for (int i = 0; i < samplers.Length; i++)
                    glsl.Append($"uniform sampler2D ps_s{i};\n");
                glsl.Append("varying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\nvarying vec4 vTexCoord1;\n");
            }
            byte[] code = Encoding.ASCII.GetBytes(glsl.Append(shader.Glsl).ToString());
            w.Write(vertex);
            w.Write(code.Length);
            w.Write(code);
            w.Write((byte)samplers.Length);
            for (int i = 0; i < samplers.Length; i++)
            {
                w.Write((byte)0); w.Write((byte)i); w.Write((byte)i);
                // A sampler state block follows the flag only when wrap is set.
                w.Write(wrap);
                if (wrap)
                {
                    w.Write(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 });
                    w.Write(4); w.Write(0); w.Write(0f);
                }
                // The name matches the ps_s{i} uniform in the pixel prelude. The byte is the
                // parameter index of the i-th sampler name, so, for example, ColorMap binds to s0;
                // a missing name casts -1 to 255.
                w.Write("ps_s" + i);
                w.Write((byte)Index(samplers[i]));
            }
            // A buffer counts as used when its uniform name appears in the shader text. Vertex
            // code names only vs_uniforms_vec4, and pixel code contains ps_uniforms_vec4 only when
            // there are pixel constants.
            var used = buffers.Select((b, i) => (b, i)).Where(b => Encoding.ASCII.GetString(code).Contains(b.b.Item1)).ToArray();
            w.Write((byte)used.Length);
            foreach (var b in used)
                w.Write((byte)b.i);
            w.Write((byte)shader.Input.Length);
            for (int i = 0; i < shader.Input.Length; i++)
            {
                // The names match the vs_v0, vs_v1, ... attributes of the vertex GLSL, in input
                // order.
                w.Write("vs_v" + i);
                w.Write((byte)shader.Input[i].Usage); w.Write((byte)shader.Input[i].Index);
                w.Write((short)0);
            }
        }

        // Parameter class and type: Scalar 0, Vector 1, Matrix 2, Object 3; Bool 1, Int32 2, Single 3, Texture2D 7.
        w.Write(parms.Length);
        foreach (var p in parms)
        {
            // "v2", "v3" and "v4" fall to the default: Vector class, Single, one row, with the
            // column count taken from the digit ("v3" gives '3' − '0' = 3).
            var (cls, type, rows, columns) = p[1] switch
            {
                "M" => (2, 3, 4, 4), "b" => (0, 1, 1, 1), "i" => (0, 2, 1, 1), "f" => (0, 3, 1, 1), "t" => (3, 7, 0, 0),
                _ => (1, 3, 1, p[1][1] - '0'),
            };
            w.Write((byte)cls); w.Write((byte)type);
            w.Write(p[0]); w.Write("");
            w.Write(0);
            w.Write((byte)rows); w.Write((byte)columns);
            w.Write(0); w.Write(0);
            // Default values are zeros: 16 for a matrix, one for a scalar, none for a texture.
            for (int i = 0; i < rows * columns; i++)
                w.Write(0f);
        }

        var techs = techniques.Split(' ').Select(t => t.Split(':')).ToArray();
        w.Write(techs.Length);
        foreach (var t in techs)
        {
            w.Write(t[0]); w.Write(0);
            // Each technique has a single pass, P0, using the two shader indices from its string,
            // with -1 for none.
            w.Write(1);
            w.Write("P0"); w.Write(0);
            w.Write(int.Parse(t[1])); w.Write(int.Parse(t[2]));
            w.Write(false); w.Write(false); w.Write(false);
        }
        // The body ends with the signature bytes, and these bytes are also included in the hash
        // below.
        w.Write("MGFX"u8);

        // Header: signature, version 10, profile 0 (OpenGL), a key that tells this effect from the others.
        var mgfx = new MemoryStream();
        var m = new BinaryWriter(mgfx);
        m.Write("MGFX"u8);
        m.Write((byte)10); m.Write((byte)0);
        // The key is h = h·31 + byte, starting from 17 and wrapping on overflow; bytes {1, 2}
        // would give 17·31 + 1 = 528, then 528·31 + 2 = 16370.
        m.Write(body.ToArray().Aggregate(17, (h, b) => h * 31 + b));
        m.Write(body.ToArray());
        Program.WriteXnb(Path.Combine(outputDir, "Effects", name + ".xnb"), new[] { "EffectReader" }, 0, x =>
        {
            // Type id 1 selects the first and only reader, EffectReader, and the MGFX bytes follow
            // with their length.
            x.Write7BitEncodedInt(1);
            x.Write((int)mgfx.Length);
            x.Write(mgfx.ToArray());
        });
    }
}
