// Stand-in for Windows' reg.exe, which this machine lacks. Only the two forms MainForm calls:
//   reg import FILE          writes the values of a UTF-16 .reg file into the registry
//   reg export KEY FILE /y   writes KEY (HKLM\...) and its subkeys to FILE as a UTF-16 .reg file
// Values use the forms RegistryBackup.FormatRegistryValue writes. Exit code 0 on success, 1 on a
// missing key or an unreadable or malformed file; an import that fails writes nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

static class Reg
{
    const string Header = "Windows Registry Editor Version 5.00";
    const string Root = "HKEY_LOCAL_MACHINE\\";

    static int Main(string[] args)
    {
        try
        {
            if (args.Length == 2 && args[0].Equals("import", StringComparison.OrdinalIgnoreCase))
                return Import(args[1]);
            // Only keys under HKLM\ are exported, and every argument after the file, /y included,
            // is ignored, so an existing file is always overwritten; reg.exe also exports other
            // roots such as HKCU and, without /y, asks before overwriting.
            if (args.Length >= 3 && args[0].Equals("export", StringComparison.OrdinalIgnoreCase) && args[1].StartsWith("HKLM\\", StringComparison.OrdinalIgnoreCase))
                return Export(args[1].Substring(5), args[2]);
            Console.Error.WriteLine("ERRORE: sintassi non valida");
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine("ERRORE: " + ex.Message);
        }
        return 1;
    }

    static int Import(string file)
    {
        var lines = File.ReadAllLines(file);
        if (lines.Length == 0 || lines[0].Trim() != Header)
            throw new InvalidDataException("intestazione mancante");

        // Everything is parsed before the first write, so a malformed file changes nothing.
        var values = new List<Tuple<string, string, object, RegistryValueKind>>();
        string key = null;
        foreach (var line in lines.Skip(1).Select(l => l.Trim()).Where(l => l.Length > 0))
        {
            // Only HKEY_LOCAL_MACHINE sections and named values are read: a default value (@=), a
            // deletion line or another root fails the whole import here, while reg.exe imports
            // them.
            if (line.StartsWith("[" + Root, StringComparison.OrdinalIgnoreCase) && line.EndsWith("]"))
                key = line.Substring(Root.Length + 1, line.Length - Root.Length - 2);
            else if (key != null && line.StartsWith("\"") && line.IndexOf("\"=", 1) > 0)
            {
                int end = line.IndexOf("\"=", 1);
                var kind = ParseValue(line.Substring(end + 2), out object value);
                values.Add(Tuple.Create(key, line.Substring(1, end - 1), value, kind));
            }
            else
                throw new InvalidDataException("riga non valida: " + line);
        }

        foreach (var v in values)
            using (var k = Registry.LocalMachine.CreateSubKey(v.Item1))
                k.SetValue(v.Item2, v.Item3, v.Item4);
        return 0;
    }

    static RegistryValueKind ParseValue(string text, out object value)
    {
        if (text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\""))
        {
            // \\ and \" stand for a backslash and a quote.
            value = Regex.Replace(text.Substring(1, text.Length - 2), @"\\(.)", "$1");
            return RegistryValueKind.String;
        }
        if (text.StartsWith("dword:"))
        {
            value = unchecked((int)uint.Parse(text.Substring(6), NumberStyles.HexNumber));
            return RegistryValueKind.DWord;
        }
        if (text.StartsWith("qword:"))
        {
            value = long.Parse(text.Substring(6), NumberStyles.HexNumber);
            return RegistryValueKind.QWord;
        }
        if (text.StartsWith("hex:"))
        {
            value = ParseBytes(text.Substring(4));
            return RegistryValueKind.Binary;
        }
        if (text.StartsWith("hex(7):"))
        {
            value = Encoding.Unicode.GetString(ParseBytes(text.Substring(7))).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
            return RegistryValueKind.MultiString;
        }
        throw new InvalidDataException("valore non valido: " + text);
    }

    static byte[] ParseBytes(string text)
    {
        return text.Length == 0 ? new byte[0] : text.Split(',').Select(b => byte.Parse(b.Trim(), NumberStyles.HexNumber)).ToArray();
    }

    static int Export(string path, string file)
    {
        using (var key = Registry.LocalMachine.OpenSubKey(path))
        {
            if (key == null)
            {
                Console.Error.WriteLine("ERRORE: chiave non trovata: " + path);
                return 1;
            }
            var content = new StringBuilder();
            content.AppendLine(Header);
            content.AppendLine();
            Write(key, path, content);
            File.WriteAllText(file, content.ToString(), Encoding.Unicode);
            return 0;
        }
    }

    static void Write(RegistryKey key, string path, StringBuilder content)
    {
        content.AppendLine("[" + Root + path + "]");
        foreach (var name in key.GetValueNames())
            content.AppendLine($"\"{name}\"={FormatValue(key.GetValue(name), key.GetValueKind(name))}");
        content.AppendLine();
        foreach (var sub in key.GetSubKeyNames())
            using (var subKey = key.OpenSubKey(sub))
                Write(subKey, path + "\\" + sub, content);
    }

    static string FormatValue(object value, RegistryValueKind kind)
    {
        switch (kind)
        {
            case RegistryValueKind.String: return $"\"{value.ToString().Replace("\\", "\\\\").Replace("\"", "\\\"")}\"";
            case RegistryValueKind.DWord: return $"dword:{(int)value:X8}";
            case RegistryValueKind.QWord: return $"qword:{(long)value:X16}";
            case RegistryValueKind.Binary: return "hex:" + BitConverter.ToString((byte[])value).Replace("-", ",");
            case RegistryValueKind.MultiString:
                return "hex(7):" + BitConverter.ToString(Encoding.Unicode.GetBytes(string.Join("\0", (string[])value) + "\0\0")).Replace("-", ",");
            // Expandable strings and other kinds stop the export here; reg.exe writes them, for
            // example as hex(2).
            default: throw new NotSupportedException("tipo non supportato: " + kind);
        }
    }
}
