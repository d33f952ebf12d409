// Stand-in for MAUI's XAML compiler (XamlG/XamlC): an incremental source generator that turns each
// .xaml with x:Class (passed as AdditionalFiles) into the partial class MAUI would generate.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace Maui.XamlGenerator
{
    /// <summary>
    /// Each .xaml additional text is processed on its own and is regenerated whenever its path or
    /// text, the compilation, the set of x:Class roots or the set of dictionary files changes. Any
    /// exception becomes one MXG0000 error whose stack trace is flattened onto a single line. The
    /// hint name adds an FNV-1a hash of the slash-normalised path, so two files whose x:Class
    /// shares a name still get distinct generated sources.
    /// </summary>
    [Generator(LanguageNames.CSharp)]
    public sealed class XamlGenerator : IIncrementalGenerator
    {
        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var xamls = context.AdditionalTextsProvider
                .Where(t => t.Path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                .Select((t, ct) => new XamlInput(t.Path, t.GetText(ct)?.ToString()));

            // x:Class → root element (xmlns, name) of every XAML file, so that a page used as an element in another
            // XAML file (e.g. <local:HomePage> in a TabbedPage) gets its XAML base type even if its code-behind omits it.
            var roots = xamls.Select((x, ct) => XamlEmitter.ReadRoot(x.Text)).Where(r => r != null).Collect();
            // XAML files without x:Class (ResourceDictionaries such as Colors.xaml), for <ResourceDictionary Source="...">.
            var dictionaries = xamls.Where(x => x.Text != null && XamlEmitter.ReadRoot(x.Text) == null).Collect();

            context.RegisterSourceOutput(xamls.Combine(context.CompilationProvider).Combine(roots).Combine(dictionaries), (spc, quad) =>
            {
                var triple = quad.Left;
                var pair = triple.Left;
                var input = pair.Left;
                if (input.Text == null) return;
                try
                {
                    var classRoots = new Dictionary<string, string[]>();
                    foreach (var r in triple.Right) classRoots[r[0]] = r;
                    var dicts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var d in quad.Right) dicts[XamlEmitter.NormalizePath(d.Path)] = d.Text;
                    var emitter = new XamlEmitter(pair.Right, input.Path, input.Text, spc.ReportDiagnostic, classRoots, dicts);
                    string className;
                    var source = emitter.Emit(out className);
                    if (source == null) return;
                    spc.AddSource(HintName(className, input.Path), SourceText.From(source, Encoding.UTF8));
                }
                catch (Exception ex)
                {
                    spc.ReportDiagnostic(Diagnostic.Create(Diagnostics.Internal, Location.None, input.Path, ex.ToString().Replace("\r", "").Replace("\n", " | ")));
                }
            });
        }

        private static string HintName(string className, string path)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in path.Replace('\\', '/')) h = (h ^ c) * 16777619;
                return className + "." + h.ToString("x8") + ".xaml.g.cs";
            }
        }

        private sealed class XamlInput : IEquatable<XamlInput>
        {
            public readonly string Path;
            public readonly string Text;
            public XamlInput(string path, string text) { Path = path; Text = text; }
            public bool Equals(XamlInput other) => other != null && other.Path == Path && other.Text == Text;
            public override bool Equals(object obj) => Equals(obj as XamlInput);
            public override int GetHashCode() => (Path ?? "").GetHashCode() ^ (Text ?? "").GetHashCode();
        }
    }

#pragma warning disable RS2008 // no release tracking for a stand-in
    internal static class Diagnostics
    {
        private const string Cat = "MauiXaml";
        public static readonly DiagnosticDescriptor Internal = new DiagnosticDescriptor(
            "MXG0000", "XAML generator failure", "XAML generator failed on '{0}': {1}", Cat, DiagnosticSeverity.Error, true);
        public static readonly DiagnosticDescriptor Parse = new DiagnosticDescriptor(
            "MXG0001", "Invalid XAML", "Invalid XAML: {0}", Cat, DiagnosticSeverity.Error, true);
        public static readonly DiagnosticDescriptor UnresolvedType = new DiagnosticDescriptor(
            "MXG0002", "Unresolved XAML element type", "Type '{0}' (xmlns '{1}') cannot be resolved", Cat, DiagnosticSeverity.Error, true);
        public static readonly DiagnosticDescriptor UnknownMember = new DiagnosticDescriptor(
            "MXG0003", "Unknown XAML property or event", "'{0}' has no settable property or event named '{1}'", Cat, DiagnosticSeverity.Error, true);
        public static readonly DiagnosticDescriptor Convert = new DiagnosticDescriptor(
            "MXG0004", "Cannot convert XAML value", "Cannot convert \"{0}\" to '{1}' (property '{2}')", Cat, DiagnosticSeverity.Error, true);
        public static readonly DiagnosticDescriptor Skipped = new DiagnosticDescriptor(
            "MXG0005", "XAML construct skipped", "Skipped: {0}", Cat, DiagnosticSeverity.Warning, true);
        public static readonly DiagnosticDescriptor UnknownName = new DiagnosticDescriptor(
            "MXG0006", "Unknown x:Reference name", "x:Reference '{0}' does not name an element in scope", Cat, DiagnosticSeverity.Error, true);
        public static readonly DiagnosticDescriptor BadContent = new DiagnosticDescriptor(
            "MXG0007", "Cannot add XAML child", "Cannot put a '{0}' into '{1}': {2}", Cat, DiagnosticSeverity.Error, true);

        public static Location At(string path, int line, int col)
        {
            var lp = new LinePosition(Math.Max(0, line - 1), Math.Max(0, col - 1));
            return Location.Create(path, new TextSpan(0, 0), new LinePositionSpan(lp, lp));
        }
    }
}
