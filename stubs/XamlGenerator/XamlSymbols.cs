// Stand-in for MAUI's XAML compiler (part of Maui.XamlGenerator): type resolution through the Compilation,
// member lookup, and generation-time conversion of literal attribute values (MAUI's type converters).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;

namespace Maui.XamlGenerator
{
    internal sealed partial class XamlEmitter
    {
        // ------------------------------------------------------------------ types

        private static readonly string[] MauiNamespaces =
        {
            "Microsoft.Maui.Controls", "Microsoft.Maui.Controls.Shapes", "Microsoft.Maui.Controls.Maps",
            "Microsoft.Maui.Graphics", "Microsoft.Maui",
            // <Popup> sits in the default xmlns in LoadingPopup.xaml; the code-behind derives from the Toolkit Popup.
            "CommunityToolkit.Maui.Views",
        };

        private static readonly Dictionary<string, string> XPrimitives = new Dictionary<string, string>
        {
            { "String", "System.String" }, { "Boolean", "System.Boolean" }, { "Int16", "System.Int16" },
            { "Int32", "System.Int32" }, { "Int64", "System.Int64" }, { "Single", "System.Single" },
            { "Double", "System.Double" }, { "Decimal", "System.Decimal" }, { "Byte", "System.Byte" },
            { "Char", "System.Char" }, { "Object", "System.Object" }, { "TimeSpan", "System.TimeSpan" },
            { "DateTime", "System.DateTime" }, { "Uri", "System.Uri" },
        };

        private INamedTypeSymbol PrimitiveType(string localName)
        {
            return XPrimitives.TryGetValue(localName, out var full) ? _comp.GetTypeByMetadataName(full) : null;
        }

        private INamedTypeSymbol ResolveElementType(XElement el, bool report)
        {
            if (_types.TryGetValue(el, out var known)) return known;
            var t = ResolveType(el.Name.NamespaceName, el.Name.LocalName, el);
            if (t == null && report)
                Report(Diagnostics.UnresolvedType, el, el.Name.LocalName, el.Name.NamespaceName);
            return t;
        }

        /// <summary>Resolves a XAML type name in an xmlns (MAUI default, x:, or clr-namespace:/using:).</summary>
        private INamedTypeSymbol ResolveType(string xmlns, string name, XObject at)
        {
            string key = xmlns + "|" + name;
            if (_typeCache.TryGetValue(key, out var cached)) return cached;
            INamedTypeSymbol result = null;
            if (xmlns == MauiNs)
            {
                foreach (var ns in MauiNamespaces)
                {
                    result = _comp.GetTypeByMetadataName(ns + "." + name);
                    if (result != null) break;
                }
            }
            else if (xmlns == XNs || xmlns == XNs2006)
            {
                result = PrimitiveType(name);
            }
            else
            {
                string ns = null;
                if (xmlns.StartsWith("clr-namespace:"))
                {
                    ns = xmlns.Substring("clr-namespace:".Length);
                    int semi = ns.IndexOf(';');
                    // The ";assembly=" part after the namespace is cut off here, so the type is
                    // looked up in the whole Compilation by namespace and name alone. MAUI's XAML
                    // compiler differs: it looks for a clr-namespace type in the assembly that
                    // this part names.
                    if (semi >= 0) ns = ns.Substring(0, semi);
                }
                else if (xmlns.StartsWith("using:"))
                {
                    ns = xmlns.Substring("using:".Length);
                }
                if (ns != null)
                    result = _comp.GetTypeByMetadataName(ns.Trim() + "." + name);
            }
            _typeCache[key] = result;
            return result;
        }

        /// <summary>Resolves "prefix:Type" or "Type" (default xmlns) in the context of the XAML node.</summary>
        private INamedTypeSymbol ResolvePrefixedType(string qualified, XObject at)
        {
            var el = at as XElement ?? at.Parent;
            string prefix = "", name = qualified.Trim();
            int colon = name.IndexOf(':');
            if (colon >= 0) { prefix = name.Substring(0, colon); name = name.Substring(colon + 1); }
            XNamespace ns = prefix.Length == 0 ? el.GetDefaultNamespace() : el.GetNamespaceOfPrefix(prefix);
            if (ns == null) return null;
            return ResolveType(ns.NamespaceName, name, at);
        }

        // ------------------------------------------------------------------ members

        private IEnumerable<ITypeSymbol> SelfAndBases(ITypeSymbol t)
        {
            for (var c = t; c != null; c = BaseOf(c)) yield return c;
            if (t.TypeKind == TypeKind.Interface)
                foreach (var i in t.AllInterfaces) yield return i;
        }

        /// <summary>Base type, taking the XAML root type for an x:Class whose code-behind declares no base.</summary>
        private ITypeSymbol BaseOf(ITypeSymbol c)
        {
            var b = c.BaseType;
            if (b != null && b.SpecialType == SpecialType.System_Object && c.TypeKind == TypeKind.Class &&
                _classRoots.TryGetValue(c.ToDisplayString(), out var root))
            {
                var rt = ResolveType(root[1], root[2], null);
                if (rt != null && !SymbolEqualityComparer.Default.Equals(rt, c)) return rt;
            }
            return b;
        }

        private bool IsAccessible(ISymbol s) => s.DeclaredAccessibility == Accessibility.Public ||
            s.DeclaredAccessibility == Accessibility.Internal || s.DeclaredAccessibility == Accessibility.ProtectedOrInternal;

        private IPropertySymbol FindProperty(ITypeSymbol t, string name)
        {
            foreach (var c in SelfAndBases(t))
                foreach (var p in c.GetMembers(name).OfType<IPropertySymbol>())
                    if (!p.IsStatic && !p.IsIndexer && IsAccessible(p)) return p;
            return null;
        }

        private IEventSymbol FindEvent(ITypeSymbol t, string name)
        {
            foreach (var c in SelfAndBases(t))
                foreach (var e in c.GetMembers(name).OfType<IEventSymbol>())
                    if (!e.IsStatic && IsAccessible(e)) return e;
            return null;
        }

        /// <summary>"global::Declaring.XProperty" for a bindable property, searched through base types.</summary>
        private string FindBindableField(ITypeSymbol t, string name)
        {
            foreach (var c in SelfAndBases(t))
                foreach (var m in c.GetMembers(name + "Property"))
                    if (m.IsStatic && (m is IFieldSymbol || m is IPropertySymbol) && IsAccessible(m))
                        return c.ToDisplayString(Fq) + "." + m.Name;
            return null;
        }

        private IMethodSymbol FindStaticSetter(ITypeSymbol owner, string name)
        {
            foreach (var c in SelfAndBases(owner))
                foreach (var m in c.GetMembers("Set" + name).OfType<IMethodSymbol>())
                    if (m.IsStatic && m.Parameters.Length == 2 && IsAccessible(m)) return m;
            return null;
        }

        private IMethodSymbol FindMethod(ITypeSymbol t, string name, int arity)
        {
            foreach (var c in SelfAndBases(t))
                foreach (var m in c.GetMembers(name).OfType<IMethodSymbol>())
                    if (!m.IsStatic && m.Parameters.Length >= arity && IsAccessible(m) &&
                        m.Parameters.Skip(arity).All(p => p.IsOptional)) return m;
            return null;
        }

        /// <summary>An instance Add(item) method on the type, its bases or its interfaces (collections).</summary>
        private IMethodSymbol FindAdd(ITypeSymbol t)
        {
            if (t.SpecialType == SpecialType.System_String) return null;
            foreach (var c in SelfAndBases(t))
                foreach (var m in c.GetMembers("Add").OfType<IMethodSymbol>())
                    if (!m.IsStatic && m.Parameters.Length == 1 && m.DeclaredAccessibility == Accessibility.Public) return m;
            foreach (var i in t.AllInterfaces)
                foreach (var m in i.GetMembers("Add").OfType<IMethodSymbol>())
                    if (m.Parameters.Length == 1) return m;
            return null;
        }

        /// <summary>The property named by [ContentProperty] on the type or a base type.</summary>
        private IPropertySymbol ContentProperty(ITypeSymbol t)
        {
            foreach (var c in SelfAndBases(t))
                foreach (var a in c.GetAttributes())
                    if (a.AttributeClass?.Name == "ContentPropertyAttribute" && a.ConstructorArguments.Length == 1 &&
                        a.ConstructorArguments[0].Value is string name)
                        return FindProperty(t, name);
            // no [ContentProperty]: a single-content control still takes its child as Content
            var content = FindProperty(t, "Content");
            return content != null && content.Type.SpecialType != SpecialType.System_Object && content.SetMethod != null ? content : null;
        }

        private bool IsSameOrBase(ITypeSymbol maybeBase, ITypeSymbol t)
        {
            for (var c = t; c != null; c = BaseOf(c))
                if (SymbolEqualityComparer.Default.Equals(c.OriginalDefinition, maybeBase.OriginalDefinition)) return true;
            return false;
        }

        // ------------------------------------------------------------------ literals

        private static readonly Dictionary<string, double> NamedFontSizes = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
        {
            // MAUI's named sizes as on Android
            { "Default", 14 }, { "Micro", 10 }, { "Small", 14 }, { "Medium", 17 }, { "Large", 22 },
            { "Body", 16 }, { "Header", 96 }, { "Title", 24 }, { "Subtitle", 16 }, { "Caption", 12 },
        };

        /// <summary>Converts a literal attribute value to a C# expression of the target type, at generation time.
        /// Returns null (after reporting) when it cannot.</summary>
        private string Literal(string value, ITypeSymbol target, string propName, XObject at)
        {
            var r = TryLiteral(value, target, propName);
            if (r == null) Report(Diagnostics.Convert, at, value, target.ToDisplayString(), propName);
            return r;
        }

        private string TryLiteral(string value, ITypeSymbol target, string propName)
        {
            if (target is INamedTypeSymbol nt && nt.OriginalDefinition.SpecialType == SpecialType.System_Nullable_T)
                target = nt.TypeArguments[0];
            string v = value.Trim();
            var inv = CultureInfo.InvariantCulture;
            switch (target.SpecialType)
            {
                case SpecialType.System_String:
                case SpecialType.System_Object:
                    return Str(value);
                case SpecialType.System_Boolean:
                    if (bool.TryParse(v, out var b)) return b ? "true" : "false";
                    return null;
                case SpecialType.System_Char:
                    return v.Length == 1 ? SymbolDisplayChar(v[0]) : null;
                case SpecialType.System_Int32:
                    if (int.TryParse(v, NumberStyles.Integer, inv, out var i32)) return i32.ToString(inv);
                    goto case SpecialType.System_Int64;
                case SpecialType.System_Byte:
                case SpecialType.System_Int16:
                case SpecialType.System_Int64:
                    if (long.TryParse(v, NumberStyles.Integer, inv, out var l))
                        return "(" + target.ToDisplayString(Fq) + ")" + l.ToString(inv);
                    if (double.TryParse(v, NumberStyles.Float, inv, out var dl) && dl == Math.Floor(dl))
                        return "(" + target.ToDisplayString(Fq) + ")" + ((long)dl).ToString(inv);
                    return null;
                case SpecialType.System_Single:
                case SpecialType.System_Double:
                case SpecialType.System_Decimal:
                {
                    string suffix = target.SpecialType == SpecialType.System_Single ? "f" : target.SpecialType == SpecialType.System_Decimal ? "m" : "d";
                    if (double.TryParse(v, NumberStyles.Float, inv, out var d))
                        return d.ToString("R", inv) + suffix;
                    // A named font size becomes one of the fixed Android numbers above when the
                    // code is generated. MAUI's FontSizeConverter differs: it gets the named size
                    // for the running platform.
                    if (propName == "FontSize" && NamedFontSizes.TryGetValue(v, out var fs))
                        return fs.ToString("R", inv) + suffix;
                    if (v.Equals("NaN", StringComparison.OrdinalIgnoreCase)) return "double.NaN";
                    return null;
                }
            }
            if (target.TypeKind == TypeKind.Enum) return EnumLiteral(v, (INamedTypeSymbol)target);

            string full = target.ToDisplayString();
            string fq = target.ToDisplayString(Fq);
            switch (full)
            {
                case "System.TimeSpan":
                    return TimeSpan.TryParse(v, inv, out _) ? "global::System.TimeSpan.Parse(" + Str(v) + ", global::System.Globalization.CultureInfo.InvariantCulture)" : null;
                case "System.DateTime":
                    return DateTime.TryParse(v, inv, DateTimeStyles.None, out _) ? "global::System.DateTime.Parse(" + Str(v) + ", global::System.Globalization.CultureInfo.InvariantCulture)" : null;
                case "System.Uri":
                    return "new global::System.Uri(" + Str(v) + ", global::System.UriKind.RelativeOrAbsolute)";
                case "Microsoft.Maui.Graphics.Color":
                    return ColorLiteral(v);
            }
            switch (target.Name)
            {
                case "GridLength":
                    return GridLengthLiteral(v, target);
                case "RowDefinitionCollection":
                case "ColumnDefinitionCollection":
                    return DefinitionsLiteral(v, (INamedTypeSymbol)target);
                case "Brush":
                case "SolidColorBrush":
                case "Paint":
                {
                    var color = ColorLiteral(v);
                    var scb = ResolveType(MauiNs, "SolidColorBrush", null);
                    if (color == null) return null;
                    if (scb != null && _comp.ClassifyCommonConversion(scb, target).IsImplicit)
                        return "new " + scb.ToDisplayString(Fq) + "(" + color + ")";
                    return null;
                }
                case "ImageSource":
                {
                    // Every string becomes a file image source in this stub. MAUI's
                    // ImageSourceConverter differs: it turns an absolute URI whose scheme is not
                    // "file" into a URI image source.
                    var fromFile = target.GetMembers("FromFile").OfType<IMethodSymbol>().FirstOrDefault(m => m.IsStatic);
                    if (fromFile != null) return fq + ".FromFile(" + Str(v) + ")";
                    break;
                }
                case "Thickness":
                {
                    var nums = Numbers(v);
                    if (nums == null) return null;
                    if (nums.Length == 2 && !HasCtor(target, 2)) nums = new[] { nums[0], nums[1], nums[0], nums[1] };
                    if (nums.Length == 1 || nums.Length == 2 || nums.Length == 4) return NewWith(fq, nums);
                    return null;
                }
            }

            // static member named like the value (LayoutOptions.Center, Keyboard.Numeric, GridLength.Auto ...)
            foreach (var c in SelfAndBases(target))
                foreach (var m in c.GetMembers())
                    if (m.IsStatic && IsAccessible(m) && string.Equals(m.Name, v, StringComparison.OrdinalIgnoreCase) &&
                        ((m is IFieldSymbol f && _comp.ClassifyCommonConversion(f.Type, target).IsImplicit) ||
                         (m is IPropertySymbol p && _comp.ClassifyCommonConversion(p.Type, target).IsImplicit)))
                        return c.ToDisplayString(Fq) + "." + m.Name;

            // "300,200" → new Size(300, 200), "1,2,3,4" → new Rect(...), "5" → new CornerRadius(5)
            var numbers = Numbers(v);
            if (numbers != null && HasCtor(target, numbers.Length)) return NewWith(fq, numbers);

            var stringType = _comp.GetSpecialType(SpecialType.System_String);
            if (_comp.ClassifyCommonConversion(stringType, target).IsUserDefined)
                return "(" + fq + ")" + Str(value);
            var doubleType = _comp.GetSpecialType(SpecialType.System_Double);
            if (numbers != null && numbers.Length == 1 && _comp.ClassifyCommonConversion(doubleType, target).IsImplicit)
                return "(" + fq + ")" + numbers[0].ToString("R", CultureInfo.InvariantCulture) + "d";
            var parse = target.GetMembers("Parse").OfType<IMethodSymbol>()
                .FirstOrDefault(m => m.IsStatic && m.Parameters.Length == 1 && m.Parameters[0].Type.SpecialType == SpecialType.System_String);
            if (parse != null) return fq + ".Parse(" + Str(v) + ")";
            return null;
        }

        private static string SymbolDisplayChar(char c) => Microsoft.CodeAnalysis.CSharp.SymbolDisplay.FormatLiteral(c, true);

        private string EnumLiteral(string v, INamedTypeSymbol enumType)
        {
            var parts = v.Split(',').Select(p => p.Trim()).Where(p => p.Length > 0).ToArray();
            if (parts.Length == 0) return null;
            var fq = enumType.ToDisplayString(Fq);
            var result = new List<string>();
            foreach (var p in parts)
            {
                var f = enumType.GetMembers().OfType<IFieldSymbol>()
                    .FirstOrDefault(x => x.HasConstantValue && string.Equals(x.Name, p, StringComparison.OrdinalIgnoreCase));
                if (f == null)
                {
                    if (long.TryParse(p, out var n)) { result.Add("(" + fq + ")" + n); continue; }
                    return null;
                }
                result.Add(fq + "." + f.Name);
            }
            return string.Join(" | ", result);
        }

        private string ColorLiteral(string v)
        {
            var colorType = _comp.GetTypeByMetadataName("Microsoft.Maui.Graphics.Color");
            if (v.StartsWith("#"))
            {
                var hex = v.Substring(1);
                if (!(hex.Length == 3 || hex.Length == 4 || hex.Length == 6 || hex.Length == 8) ||
                    !hex.All(Uri.IsHexDigit)) return null;
                return "global::Microsoft.Maui.Graphics.Color.FromArgb(" + Str(v) + ")";
            }
            var colors = _comp.GetTypeByMetadataName("Microsoft.Maui.Graphics.Colors");
            if (colors != null)
            {
                var m = colors.GetMembers().FirstOrDefault(x => x.IsStatic && (x is IFieldSymbol || x is IPropertySymbol) &&
                    string.Equals(x.Name, v, StringComparison.OrdinalIgnoreCase));
                if (m != null) return "global::Microsoft.Maui.Graphics.Colors." + m.Name;
            }
            if (colorType != null && colorType.GetMembers("Parse").Any(x => x.IsStatic) &&
                (v.StartsWith("rgb", StringComparison.OrdinalIgnoreCase) || v.StartsWith("hsl", StringComparison.OrdinalIgnoreCase)))
                return "global::Microsoft.Maui.Graphics.Color.Parse(" + Str(v) + ")";
            return null;
        }

        private string GridLengthLiteral(string v, ITypeSymbol gridLength)
        {
            string fq = gridLength.ToDisplayString(Fq);
            var inv = CultureInfo.InvariantCulture;
            if (v.Equals("Auto", StringComparison.OrdinalIgnoreCase)) return fq + ".Auto";
            if (v == "*") return fq + ".Star";
            if (v.EndsWith("*"))
            {
                if (!double.TryParse(v.Substring(0, v.Length - 1), NumberStyles.Float, inv, out var w)) return null;
                var unit = ResolveType(MauiNs, "GridUnitType", null) ??
                           _comp.GetTypeByMetadataName(gridLength.ContainingNamespace.ToDisplayString() + ".GridUnitType");
                if (unit == null) return null;
                return "new " + fq + "(" + w.ToString("R", inv) + "d, " + unit.ToDisplayString(Fq) + ".Star)";
            }
            if (double.TryParse(v, NumberStyles.Float, inv, out var abs))
                return "new " + fq + "(" + abs.ToString("R", inv) + "d)";
            return null;
        }

        private string DefinitionsLiteral(string v, INamedTypeSymbol collectionType)
        {
            bool rows = collectionType.Name.StartsWith("Row");
            string defName = rows ? "RowDefinition" : "ColumnDefinition";
            var defType = _comp.GetTypeByMetadataName(collectionType.ContainingNamespace.ToDisplayString() + "." + defName)
                          ?? ResolveType(MauiNs, defName, null);
            var gl = ResolveType(MauiNs, "GridLength", null);
            if (defType == null || gl == null) return null;
            var items = new List<string>();
            foreach (var part in v.Split(','))
            {
                var g = GridLengthLiteral(part.Trim(), gl);
                if (g == null) return null;
                items.Add("new " + defType.ToDisplayString(Fq) + "(" + g + ")");
            }
            return "new " + collectionType.ToDisplayString(Fq) + "(" + string.Join(", ", items) + ")";
        }

        private static double[] Numbers(string v)
        {
            var parts = v.Split(',');
            var r = new double[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out r[i])) return null;
            return r;
        }

        private static bool HasCtor(ITypeSymbol t, int arity)
        {
            return t is INamedTypeSymbol n && n.InstanceConstructors.Any(c => c.DeclaredAccessibility == Accessibility.Public &&
                c.Parameters.Length == arity && c.Parameters.All(p => IsNumeric(p.Type)));
        }

        private static bool IsNumeric(ITypeSymbol t)
        {
            switch (t.SpecialType)
            {
                case SpecialType.System_Double: case SpecialType.System_Single: case SpecialType.System_Int32:
                case SpecialType.System_Int64: case SpecialType.System_Decimal: return true;
                default: return false;
            }
        }

        private static string NewWith(string fq, double[] nums) =>
            "new " + fq + "(" + string.Join(", ", nums.Select(n => n.ToString("R", CultureInfo.InvariantCulture))) + ")";
    }
}
