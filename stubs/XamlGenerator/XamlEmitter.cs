// Stand-in for MAUI's XAML compiler (part of Maui.XamlGenerator): walks one XAML document and writes
// the partial class (x:Name fields + InitializeComponent building the element tree).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace Maui.XamlGenerator
{
    internal sealed partial class XamlEmitter
    {
        internal const string MauiNs = "http://schemas.microsoft.com/dotnet/2021/maui";
        internal const string XNs = "http://schemas.microsoft.com/winfx/2009/xaml";
        internal const string XNs2006 = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static readonly SymbolDisplayFormat Fq = SymbolDisplayFormat.FullyQualifiedFormat;

        private readonly Compilation _comp;
        private string _path; // the file being read (switches to a merged ResourceDictionary's file while it is read)
        private readonly string _text;
        private readonly Action<Diagnostic> _report;

        private readonly Dictionary<XElement, string> _vars = new Dictionary<XElement, string>();
        private readonly Dictionary<XElement, INamedTypeSymbol> _types = new Dictionary<XElement, INamedTypeSymbol>();
        private readonly Dictionary<string, INamedTypeSymbol> _typeCache = new Dictionary<string, INamedTypeSymbol>();
        private readonly List<KeyValuePair<string, INamedTypeSymbol>> _fields = new List<KeyValuePair<string, INamedTypeSymbol>>();
        private int _counter;
        private StringBuilder _sb;
        private int _indent;
        private XElement _root;

        private readonly Dictionary<string, string[]> _classRoots;
        private readonly Dictionary<string, string> _dictionaries; // normalized path → text of XAML files without x:Class
        /// <summary>x:Key → (local variable, type) of the resources emitted so far and in scope, for {StaticResource}.</summary>
        private Dictionary<string, Tuple<string, ITypeSymbol>> _resources = new Dictionary<string, Tuple<string, ITypeSymbol>>();
        private readonly HashSet<string> _loading = new HashSet<string>(StringComparer.OrdinalIgnoreCase); // Source files being read (cycles)

        public XamlEmitter(Compilation comp, string path, string text, Action<Diagnostic> report, Dictionary<string, string[]> classRoots,
            Dictionary<string, string> dictionaries)
        {
            _comp = comp; _path = path; _text = text; _report = report; _classRoots = classRoots; _dictionaries = dictionaries;
        }

        internal static string NormalizePath(string path) => System.IO.Path.GetFullPath(path).Replace('\\', '/');

        /// <summary>{ x:Class, root xmlns, root element name } of a XAML text, or null.</summary>
        public static string[] ReadRoot(string text)
        {
            if (text == null) return null;
            try
            {
                using (var reader = XmlReader.Create(new System.IO.StringReader(text), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
                {
                    if (reader.MoveToContent() != XmlNodeType.Element) return null;
                    var cls = reader.GetAttribute("Class", XNs) ?? reader.GetAttribute("Class", XNs2006);
                    return cls == null ? null : new[] { cls.Trim(), reader.NamespaceURI, reader.LocalName };
                }
            }
            catch (XmlException) { return null; }
        }

        private sealed class Scope
        {
            public Scope Parent;
            public readonly Dictionary<string, string> Names = new Dictionary<string, string>();
            /// <summary>C# expression of the object on which names of this scope are registered.</summary>
            public string RootExpr;
            public INamedTypeSymbol RootType;
            public string Lookup(string name)
            {
                for (var s = this; s != null; s = s.Parent)
                    if (s.Names.TryGetValue(name, out var v)) return v;
                return null;
            }
        }

        // ------------------------------------------------------------------ entry

        public string Emit(out string className)
        {
            className = null;
            XDocument doc;
            try
            {
                doc = XDocument.Parse(_text, LoadOptions.SetLineInfo | LoadOptions.PreserveWhitespace);
            }
            catch (XmlException ex)
            {
                _report(Diagnostic.Create(Diagnostics.Parse, Diagnostics.At(_path, ex.LineNumber, ex.LinePosition), ex.Message));
                return null;
            }
            _root = doc.Root;
            var classAttr = _root.Attribute(XName.Get("Class", XNs)) ?? _root.Attribute(XName.Get("Class", XNs2006));
            if (classAttr == null) return null; // e.g. a ResourceDictionary of colours: nothing to generate
            className = classAttr.Value.Trim();

            var rootType = ResolveElementType(_root, report: true);
            if (rootType == null) return null;

            int dot = className.LastIndexOf('.');
            string ns = dot > 0 ? className.Substring(0, dot) : null;
            string name = dot > 0 ? className.Substring(dot + 1) : className;

            // body of InitializeComponent
            _sb = new StringBuilder();
            _indent = ns == null ? 2 : 3;
            var scope = new Scope { RootExpr = "this", RootType = rootType };
            _vars[_root] = "this";
            _types[_root] = rootType;
            EmitScopeBody(_root, scope, isPage: true);
            string body = _sb.ToString();

            var o = new StringBuilder();
            o.AppendLine("// <auto-generated>Generated by Maui.XamlGenerator (stand-in for the MAUI XAML compiler) from " + System.IO.Path.GetFileName(_path) + "</auto-generated>");
            o.AppendLine("#nullable disable");
            o.AppendLine("#pragma warning disable CS0108, CS0109, CS0114, CS0618, CS0612, CS1591, CS8600, CS8601, CS8602, CS8603, CS8604, CS8618, CS8625");
            o.AppendLine();
            string ind = "";
            if (ns != null)
            {
                o.AppendLine("namespace " + ns);
                o.AppendLine("{");
                ind = "    ";
            }
            o.AppendLine(ind + "partial class " + name + " : " + rootType.ToDisplayString(Fq));
            o.AppendLine(ind + "{");
            foreach (var f in _fields)
            {
                o.AppendLine(ind + "    [global::System.CodeDom.Compiler.GeneratedCode(\"Maui.XamlGenerator\", \"1.0\")]");
                o.AppendLine(ind + "    private " + f.Value.ToDisplayString(Fq) + " " + f.Key + ";");
            }
            if (_fields.Count > 0) o.AppendLine();
            o.AppendLine(ind + "    [global::System.CodeDom.Compiler.GeneratedCode(\"Maui.XamlGenerator\", \"1.0\")]");
            o.AppendLine(ind + "    private void InitializeComponent()");
            o.AppendLine(ind + "    {");
            o.Append(body);
            o.AppendLine(ind + "    }");
            o.AppendLine(ind + "}");
            if (ns != null) o.AppendLine("}");
            return o.ToString();
        }

        private void Line(string s)
        {
            _sb.Append(' ', _indent * 4).Append(s).Append('\n');
        }

        // ------------------------------------------------------------------ scopes

        /// <summary>Creates every object of the scope first (so x:Reference may point forward), registers names,
        /// then configures the tree in document order.</summary>
        private void EmitScopeBody(XElement scopeRoot, Scope scope, bool isPage)
        {
            var objects = new List<XElement>();
            if (!isPage) objects.Add(scopeRoot);
            CollectObjects(scopeRoot, objects);

            // names first, so that a reference can be resolved before the element is configured
            foreach (var el in objects)
            {
                var type = _types.TryGetValue(el, out var t) ? t : null;
                if (type == null) continue;
                string v = "__e" + (++_counter).ToString(CultureInfo.InvariantCulture);
                _vars[el] = v;
            }
            foreach (var el in objects.Concat(isPage ? new[] { scopeRoot } : new XElement[0]))
            {
                var xname = XAttr(el, "Name");
                if (xname == null || !_vars.ContainsKey(el)) continue;
                scope.Names[xname] = _vars[el];
            }
            foreach (var el in objects)
            {
                if (!_vars.TryGetValue(el, out var v)) continue;
                var type = _types[el];
                if (type.IsAbstract || type.TypeKind == TypeKind.Interface ||
                    (type.TypeKind == TypeKind.Class && !type.InstanceConstructors.Any(c => c.Parameters.Length == 0 && c.DeclaredAccessibility == Accessibility.Public)))
                {
                    Report(Diagnostics.Parse, el, "'" + type.ToDisplayString() + "' has no public parameterless constructor");
                }
                Line("var " + v + " = new " + type.ToDisplayString(Fq) + "();");
            }
            if (!isPage && _vars.ContainsKey(scopeRoot))
            {
                scope.RootExpr = _vars[scopeRoot];
                scope.RootType = _types[scopeRoot];
            }
            // fields and name registration
            bool canRegister = scope.RootType != null && FindMethod(scope.RootType, "RegisterName", 2) != null;
            foreach (var el in (isPage ? new[] { scopeRoot } : new XElement[0]).Concat(objects))
            {
                var xname = XAttr(el, "Name");
                if (xname == null || !_vars.ContainsKey(el)) continue;
                if (!SyntaxFacts.IsValidIdentifier(xname))
                {
                    Report(Diagnostics.Parse, el, "x:Name '" + xname + "' is not a valid identifier");
                    continue;
                }
                if (isPage)
                {
                    if (_fields.Any(f => f.Key == xname))
                        Report(Diagnostics.Parse, el, "x:Name '" + xname + "' is used twice");
                    else
                    {
                        _fields.Add(new KeyValuePair<string, INamedTypeSymbol>(xname, _types[el]));
                        Line("this." + xname + " = " + _vars[el] + ";");
                    }
                }
                if (canRegister && scope.RootExpr != null)
                    Line(scope.RootExpr + ".RegisterName(" + Str(xname) + ", " + _vars[el] + ");");
            }
            Configure(scopeRoot, scope);
        }

        private enum Kind { Ignored, Primitive, Template, OnPlatform, Object }

        private static readonly HashSet<string> IgnoredElements = new HashSet<string>
        {
            "Style", "Setter", "ResourceDictionary", "MultiBinding", "Binding", "Trigger", "DataTrigger", "MultiTrigger",
            "EventTrigger", "VisualStateGroup", "VisualStateGroupList", "VisualState", "AppThemeBinding", "StaticResource",
            "DynamicResource", "TemplateBinding", "OnIdiom", "ControlTemplate", "DataTemplateSelector",
        };

        private static readonly HashSet<string> IgnoredPropertyElements = new HashSet<string>
        {
            "Resources", "Triggers", "Style", "VisualStateGroups", "MergedDictionaries", "ControlTemplate",
        };

        private Kind KindOf(XElement el)
        {
            string ns = el.Name.NamespaceName;
            string n = el.Name.LocalName;
            if (ns == XNs || ns == XNs2006)
                return n == "Array" || n == "Null" || n == "Static" || n == "Reference" || n == "Type" ? Kind.Ignored : Kind.Primitive;
            if (ns == MauiNs)
            {
                if (IgnoredElements.Contains(n)) return Kind.Ignored;
                if (n == "DataTemplate") return Kind.Template;
                if (n == "OnPlatform") return Kind.OnPlatform;
                if (n.StartsWith("VisualStateManager.")) return Kind.Ignored;
            }
            return Kind.Object;
        }

        private static bool IsPropertyElement(XElement el) => el.Name.LocalName.IndexOf('.') > 0;

        /// <summary>Collects the object elements of a name scope, stopping at DataTemplates (their own scope).</summary>
        private void CollectObjects(XElement parent, List<XElement> into)
        {
            foreach (var child in parent.Elements())
            {
                if (IsPropertyElement(child))
                {
                    string prop = child.Name.LocalName.Substring(child.Name.LocalName.IndexOf('.') + 1);
                    if (IgnoredPropertyElements.Contains(prop)) continue;
                    CollectObjects(child, into);
                    continue;
                }
                var k = KindOf(child);
                if (k != Kind.Object) continue;
                var t = ResolveElementType(child, report: true);
                if (t == null) continue;
                _types[child] = t;
                into.Add(child);
                CollectObjects(child, into);
            }
        }

        // ------------------------------------------------------------------ configure

        private void Configure(XElement el, Scope scope)
        {
            if (!_vars.TryGetValue(el, out var expr)) return;
            var type = _types[el];
            foreach (var attr in el.Attributes())
            {
                if (attr.IsNamespaceDeclaration) continue;
                string ans = attr.Name.NamespaceName;
                if (ans == XNs || ans == XNs2006) continue; // x:Name, x:Class, x:Key, x:DataType ...
                if (ans == "http://www.w3.org/XML/1998/namespace") continue;
                SetAttribute(el, expr, type, attr, scope);
            }

            // text content
            if (!el.Elements().Any())
            {
                var text = string.Concat(el.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
                if (text.Length > 0)
                {
                    var cp = ContentProperty(type);
                    if (cp == null) Report(Diagnostics.BadContent, el, "text", type.Name, "no [ContentProperty]");
                    else
                    {
                        var lit = Literal(text, cp.Type, cp.Name, el);
                        if (lit != null) Line(expr + "." + cp.Name + " = " + lit + ";");
                    }
                }
            }

            foreach (var child in el.Elements())
            {
                if (IsPropertyElement(child))
                {
                    ApplyPropertyElement(el, expr, type, child, scope);
                    continue;
                }
                var kind = KindOf(child);
                if (kind == Kind.Ignored) continue;
                if (kind == Kind.Object && !_vars.ContainsKey(child)) continue; // unresolved, reported
                var cp = ContentProperty(type);
                if (cp != null)
                {
                    ApplyValue(expr, type, cp, child, scope);
                    continue;
                }
                var add = FindAdd(type);
                if (add != null)
                {
                    var val = ValueOf(child, add.Parameters[0].Type, "Add", scope);
                    if (val != null) Line(expr + ".Add(" + val.Item1 + ");");
                    continue;
                }
                Report(Diagnostics.BadContent, child, child.Name.LocalName, type.Name, "it has no [ContentProperty] and no Add method");
            }
        }

        private void ApplyPropertyElement(XElement el, string expr, INamedTypeSymbol type, XElement pe, Scope scope)
        {
            string ln = pe.Name.LocalName;
            int dot = ln.IndexOf('.');
            string ownerName = ln.Substring(0, dot);
            string propName = ln.Substring(dot + 1);
            if (propName == "Resources" && FindProperty(type, propName)?.Type.Name == "ResourceDictionary")
            {
                EmitResources(expr + ".Resources", pe, scope);
                return;
            }
            if (IgnoredPropertyElements.Contains(propName)) return;
            var ownerType = ResolveType(pe.Name.NamespaceName, ownerName, pe);
            var prop = FindProperty(type, propName);
            if (prop == null || (ownerType != null && !IsSameOrBase(ownerType, type)))
            {
                // attached property element (e.g. <Grid.Row>1</Grid.Row>)
                var setter = ownerType == null ? null : FindStaticSetter(ownerType, propName);
                if (setter == null)
                {
                    if (prop == null && ownerType != null && IsSameOrBase(ownerType, type))
                        Report(Diagnostics.UnknownMember, pe, type.Name, propName);
                    else
                        Report(Diagnostics.Skipped, pe, "property element " + ln + " (no static setter)");
                    return;
                }
                foreach (var child in pe.Elements())
                {
                    var v = ValueOf(child, setter.Parameters[1].Type, propName, scope);
                    if (v != null) Line(ownerType.ToDisplayString(Fq) + "." + setter.Name + "(" + expr + ", " + v.Item1 + ");");
                }
                return;
            }
            if (!pe.Elements().Any())
            {
                var text = string.Concat(pe.Nodes().OfType<XText>().Select(t => t.Value));
                if (text.Trim().Length > 0)
                {
                    var lit = Literal(text.Trim(), prop.Type, prop.Name, pe);
                    if (lit != null) Line(expr + "." + prop.Name + " = " + lit + ";");
                }
                return;
            }
            foreach (var child in pe.Elements())
                if (child.Name == XName.Get("MultiBinding", MauiNs)) // <Label.Text><MultiBinding StringFormat><Binding Path/>…
                    Line(expr + ".SetBinding(" + FindBindableField(type, propName) + ", new global::Microsoft.Maui.Controls.MultiBinding { StringFormat = " +
                         Str(child.Attribute("StringFormat")?.Value ?? "{0}") + ", Bindings = { " + string.Join(", ", child.Elements().Select(b =>
                         "new global::Microsoft.Maui.Controls.Binding(" + Str(b.Attribute("Path")?.Value ?? ".") + ")")) + " } });");
                else
                    ApplyValue(expr, type, prop, child, scope);
        }

        /// <summary>Puts one child element into a property: assigns it when it converts to the property type,
        /// otherwise adds it to the collection the property holds.</summary>
        private void ApplyValue(string expr, INamedTypeSymbol ownerType, IPropertySymbol prop, XElement child, Scope scope)
        {
            var kind = KindOf(child);
            if (kind == Kind.Ignored) return;
            if (kind == Kind.Object && !_vars.ContainsKey(child)) return;
            if (kind == Kind.OnPlatform)
            {
                var v = OnPlatformElement(child, prop.Type, prop.Name);
                if (v != null) Line(expr + "." + prop.Name + " = " + v + ";");
                return;
            }
            ITypeSymbol valueType = kind == Kind.Object ? _types[child]
                : kind == Kind.Template ? (ITypeSymbol)ResolveType(MauiNs, "DataTemplate", child)
                : PrimitiveType(child.Name.LocalName);
            bool assignable = valueType != null && prop.SetMethod != null && IsAccessible(prop.SetMethod) &&
                              _comp.ClassifyCommonConversion(valueType, prop.Type).IsImplicit;
            if (assignable)
            {
                var v = ValueOf(child, prop.Type, prop.Name, scope);
                if (v != null) Line(expr + "." + prop.Name + " = " + v.Item1 + ";");
                return;
            }
            var add = FindAdd(prop.Type);
            if (add != null)
            {
                var v = ValueOf(child, add.Parameters[0].Type, prop.Name, scope);
                if (v != null) Line(expr + "." + prop.Name + ".Add(" + v.Item1 + ");");
                return;
            }
            Report(Diagnostics.BadContent, child, child.Name.LocalName, ownerType.Name + "." + prop.Name,
                "the property type '" + prop.Type.ToDisplayString() + "' neither accepts it nor has an Add method" +
                (prop.SetMethod == null ? " (read-only)" : ""));
        }

        /// <summary>The C# expression for a child element used as a value (configuring it first), and its type.</summary>
        private Tuple<string, ITypeSymbol> ValueOf(XElement child, ITypeSymbol target, string propName, Scope scope)
        {
            switch (KindOf(child))
            {
                case Kind.Ignored:
                    return null;
                case Kind.Primitive:
                {
                    var pt = PrimitiveType(child.Name.LocalName);
                    if (pt == null) { Report(Diagnostics.UnresolvedType, child, "x:" + child.Name.LocalName, XNs); return null; }
                    var lit = Literal(child.Value.Trim(), pt, propName, child);
                    return lit == null ? null : Tuple.Create(lit, (ITypeSymbol)pt);
                }
                case Kind.OnPlatform:
                {
                    var v = OnPlatformElement(child, target, propName);
                    return v == null ? null : Tuple.Create(v, target);
                }
                case Kind.Template:
                    return Tuple.Create(TemplateExpr(child, scope), (ITypeSymbol)ResolveType(MauiNs, "DataTemplate", child));
                default:
                    if (!_vars.TryGetValue(child, out var v2)) return null;
                    Configure(child, scope);
                    return Tuple.Create(v2, (ITypeSymbol)_types[child]);
            }
        }

        private string TemplateExpr(XElement template, Scope outer)
        {
            var dtType = ResolveType(template.Name.NamespaceName, "DataTemplate", template);
            string dt = dtType != null ? dtType.ToDisplayString(Fq) : "global::Microsoft.Maui.Controls.DataTemplate";
            var content = template.Elements().FirstOrDefault(e => !IsPropertyElement(e) && KindOf(e) == Kind.Object);
            if (content == null) return "new " + dt + "(() => null)";
            var contentType = ResolveElementType(content, report: true);
            if (contentType == null) return "new " + dt + "(() => null)";
            _types[content] = contentType;

            var saved = _sb;
            var savedResources = _resources; // resources declared inside the template's lambda stay inside it
            _resources = new Dictionary<string, Tuple<string, ITypeSymbol>>(_resources);
            int savedIndent = _indent;
            _sb = new StringBuilder();
            _indent = savedIndent + 1;
            var scope = new Scope { Parent = outer };
            EmitScopeBody(content, scope, isPage: false);
            Line("return " + _vars[content] + ";");
            string inner = _sb.ToString();
            _sb = saved;
            _resources = savedResources;
            _indent = savedIndent;
            string pad = new string(' ', savedIndent * 4);
            return "new " + dt + "(() =>\n" + pad + "{\n" + inner + pad + "})";
        }

        private string OnPlatformElement(XElement onPlatform, ITypeSymbol target, string propName)
        {
            XElement chosen = null;
            foreach (var on in onPlatform.Elements().Where(e => e.Name.LocalName == "On"))
            {
                var platforms = (on.Attribute("Platform")?.Value ?? "").Split(',').Select(p => p.Trim());
                if (platforms.Contains("Android")) chosen = on;
            }
            var def = onPlatform.Attribute("Default")?.Value;
            if (chosen == null && def == null) return null;
            var value = chosen != null ? chosen.Attribute("Value")?.Value : def;
            if (value == null) { Report(Diagnostics.Skipped, chosen ?? onPlatform, "<On> without Value"); return null; }
            if (Markup.IsMarkup(value)) return null;
            return Literal(Markup.Unescape(value), target, propName, onPlatform);
        }

        // ------------------------------------------------------------------ resources

        /// <summary>Fills the ResourceDictionary <paramref name="dict"/> with the keyed items of a Resources property element or a
        /// ResourceDictionary (wrapper, MergedDictionaries, Source). Unkeyed items (implicit styles) are ignored.</summary>
        private void EmitResources(string dict, XElement container, Scope scope)
        {
            foreach (var item in container.Elements())
            {
                bool isDict = item.Name == XName.Get("ResourceDictionary", MauiNs);
                if (item.Name.LocalName == "ResourceDictionary.MergedDictionaries")
                    foreach (var merged in item.Elements()) EmitMerged(dict, merged, scope);
                else if (isDict && item.Attribute("Source") != null) EmitMerged(dict, item, scope);
                else if (isDict) EmitResources(dict, item, scope);
                else if (XAttr(item, "Key") is string key)
                {
                    var v = ResourceValue(item, scope);
                    if (v == null) continue;
                    Line(dict + "[" + Str(key) + "] = " + v.Item1 + ";");
                    _resources[key] = v;
                }
            }
        }

        /// <summary>A merged dictionary: its inline items, or the keyed items of the XAML file named by Source (relative to this file).</summary>
        private void EmitMerged(string dict, XElement rd, Scope scope)
        {
            if (rd.Name != XName.Get("ResourceDictionary", MauiNs)) { Report(Diagnostics.Skipped, rd, "merged " + rd.Name.LocalName); return; }
            var rdType = ResolveType(MauiNs, "ResourceDictionary", rd);
            string v = "__e" + (++_counter).ToString(CultureInfo.InvariantCulture);
            Line("var " + v + " = new " + rdType.ToDisplayString(Fq) + "();");
            var source = rd.Attribute("Source")?.Value.Split(';')[0].Trim();
            if (source == null) EmitResources(v, rd, scope);
            else
            {
                Line(v + ".Source = " + Str(source) + ";");
                string file = NormalizePath(source.StartsWith("/")
                    ? source.Substring(1) : System.IO.Path.Combine(System.IO.Path.GetDirectoryName(_path) ?? "", source));
                if (!_dictionaries.ContainsKey(file))
                    file = _dictionaries.Keys.FirstOrDefault(k => k.EndsWith("/" + source.TrimStart('/'), StringComparison.OrdinalIgnoreCase));
                if (file == null || !_loading.Add(file)) { Report(Diagnostics.Parse, rd, "ResourceDictionary Source '" + source + "' is not a XAML file without x:Class among the AdditionalFiles (or includes itself)"); return; }
                XDocument doc;
                try { doc = XDocument.Parse(_dictionaries[file], LoadOptions.SetLineInfo); }
                catch (XmlException ex) { _report(Diagnostic.Create(Diagnostics.Parse, Diagnostics.At(file, ex.LineNumber, ex.LinePosition), ex.Message)); return; }
                var savedPath = _path;
                _path = file;
                EmitResources(v, doc.Root, scope);
                _path = savedPath;
                _loading.Remove(file);
            }
            Line(dict + ".MergedDictionaries.Add(" + v + ");");
        }

        /// <summary>Declares a local holding the value of a keyed resource; returns it and its type, or null when skipped.</summary>
        private Tuple<string, ITypeSymbol> ResourceValue(XElement item, Scope scope)
        {
            if (item.Name == XName.Get("Style", MauiNs)) return StyleValue(item, scope);
            var kind = KindOf(item);
            Tuple<string, ITypeSymbol> value;
            if (kind == Kind.Object)
            {
                var t = ResolveElementType(item, report: true);
                if (t == null) return null;
                var text = item.HasElements ? "" : item.Value.Trim();
                if (text.Length == 0)
                {
                    _types[item] = t;
                    _vars[item] = "__e" + (++_counter).ToString(CultureInfo.InvariantCulture);
                    Line("var " + _vars[item] + " = new " + t.ToDisplayString(Fq) + "();");
                    Configure(item, scope);
                    return Tuple.Create(_vars[item], (ITypeSymbol)t);
                }
                var lit = Literal(text, t, XAttr(item, "Key"), item); // <Color x:Key="Primary">#0077BE</Color>
                value = lit == null ? null : Tuple.Create(lit, (ITypeSymbol)t);
            }
            else if (kind == Kind.Primitive || kind == Kind.Template)
                value = ValueOf(item, _comp.GetSpecialType(SpecialType.System_Object), XAttr(item, "Key"), scope);
            else { Report(Diagnostics.Skipped, item, "resource " + item.Name.LocalName); return null; }
            if (value == null) return null;
            string v = "__e" + (++_counter).ToString(CultureInfo.InvariantCulture);
            Line(value.Item2.ToDisplayString(Fq) + " " + v + " = " + value.Item1 + ";");
            return Tuple.Create(v, value.Item2);
        }

        /// <summary>&lt;Style TargetType&gt; with its Setters: Setter.Property is the target type's static XProperty,
        /// Setter.Value the literal (or {StaticResource}, {x:Static} ...) converted to the property's type.</summary>
        private Tuple<string, ITypeSymbol> StyleValue(XElement style, Scope scope)
        {
            var styleType = ResolveType(MauiNs, "Style", style);
            var setterType = ResolveType(MauiNs, "Setter", style);
            var tt = style.Attribute("TargetType")?.Value.Trim();
            if (tt != null && Markup.IsMarkup(tt)) tt = Markup.Parse(tt)?.Positional.FirstOrDefault() as string; // {x:Type Button}
            var target = tt == null ? null : ResolvePrefixedType(tt, style);
            if (target == null) { Report(Diagnostics.UnresolvedType, style, tt ?? "(no TargetType)", "Style.TargetType"); return null; }
            string v = "__e" + (++_counter).ToString(CultureInfo.InvariantCulture);
            Line("var " + v + " = new " + styleType.ToDisplayString(Fq) + "(typeof(" + target.ToDisplayString(Fq) + "));");
            foreach (var attr in style.Attributes())
                if (!attr.IsNamespaceDeclaration && attr.Name.NamespaceName.Length == 0 && attr.Name.LocalName != "TargetType")
                    SetAttribute(style, v, styleType, attr, scope); // ApplyToDerivedTypes, CanCascade, BasedOn, Class
            foreach (var setter in style.Elements().SelectMany(e => e.Name.LocalName == "Style.Setters" ? e.Elements() : new[] { e }))
            {
                if (setter.Name.LocalName != "Setter") { Report(Diagnostics.Skipped, setter, "Style content " + setter.Name.LocalName); continue; }
                string prop = setter.Attribute("Property")?.Value.Trim(), value = setter.Attribute("Value")?.Value;
                if (prop == null || value == null) { Report(Diagnostics.Skipped, setter, "Setter without Property or Value attribute"); continue; }
                var owner = target;
                int dot = prop.LastIndexOf('.');
                if (dot > 0) { owner = ResolvePrefixedType(prop.Substring(0, dot), setter); prop = prop.Substring(dot + 1); }
                var bp = owner == null ? null : FindBindableField(owner, prop);
                var propType = owner == null ? null : FindProperty(owner, prop)?.Type ?? FindStaticSetter(owner, prop)?.Parameters[1].Type;
                if (bp == null || propType == null) { Report(Diagnostics.UnknownMember, setter, (owner ?? target).ToDisplayString(), prop + "Property"); continue; }
                string lit;
                if (Markup.IsMarkup(value))
                {
                    var m = Markup.Parse(value);
                    lit = m == null || IsBinding(m) ? null : MarkupValue(m, propType, prop, scope, setter);
                }
                else lit = Literal(Markup.Unescape(value), propType, prop, setter);
                if (lit != null) Line(v + ".Setters.Add(new " + setterType.ToDisplayString(Fq) + " { Property = " + bp + ", Value = " + lit + " });");
            }
            return Tuple.Create(v, (ITypeSymbol)styleType);
        }

        // ------------------------------------------------------------------ attributes

        private void SetAttribute(XElement el, string expr, INamedTypeSymbol type, XAttribute attr, Scope scope)
        {
            string ln = attr.Name.LocalName;
            string value = attr.Value;
            int dot = ln.IndexOf('.');
            if (dot > 0)
            {
                string ownerName = ln.Substring(0, dot);
                string propName = ln.Substring(dot + 1);
                string ns = attr.Name.NamespaceName.Length > 0 ? attr.Name.NamespaceName : el.GetDefaultNamespace().NamespaceName;
                var owner = ResolveType(ns, ownerName, attr);
                if (owner == null) return; // platform-specific configuration types etc.: skipped
                var setter = FindStaticSetter(owner, propName);
                if (setter != null)
                {
                    if (Markup.IsMarkup(value))
                    {
                        var m = Markup.Parse(value);
                        if (m != null && IsBinding(m))
                        {
                            var bp = FindBindableField(owner, propName);
                            var b = BindingExpr(m, scope, attr);
                            if (bp != null && b != null) Line(expr + ".SetBinding(" + bp + ", " + b + ");");
                            return;
                        }
                        var mv = MarkupValue(m, setter.Parameters[1].Type, propName, scope, attr);
                        if (mv != null) Line(owner.ToDisplayString(Fq) + "." + setter.Name + "(" + expr + ", " + mv + ");");
                        return;
                    }
                    var lit = Literal(Markup.Unescape(value), setter.Parameters[1].Type, propName, attr);
                    if (lit != null) Line(owner.ToDisplayString(Fq) + "." + setter.Name + "(" + expr + ", " + lit + ");");
                    return;
                }
                if (IsSameOrBase(owner, type) && (FindProperty(type, propName) != null || FindEvent(type, propName) != null))
                    ln = propName; // qualified plain property, e.g. ContentPage.Title="..."
                else
                    return; // attached property without a static setter in the stand-ins: skipped
            }

            var ev = FindEvent(type, ln);
            if (ev != null)
            {
                string handler = value.Trim();
                if (!SyntaxFacts.IsValidIdentifier(handler))
                {
                    Report(Diagnostics.Parse, attr, "event handler name '" + handler + "' is not an identifier");
                    return;
                }
                Line(expr + "." + ev.Name + " += this." + handler + ";");
                return;
            }
            var prop = FindProperty(type, ln);
            if (prop == null)
            {
                Report(Diagnostics.UnknownMember, attr, type.ToDisplayString(), ln);
                return;
            }
            if (Markup.IsMarkup(value))
            {
                var m = Markup.Parse(value);
                if (m == null) { Report(Diagnostics.Parse, attr, "bad markup extension " + value); return; }
                if (IsBinding(m))
                {
                    var bp = FindBindableField(type, ln);
                    if (bp == null) { Report(Diagnostics.Skipped, attr, "binding on " + type.Name + "." + ln + ": no static " + ln + "Property field"); return; }
                    if (FindMethod(type, "SetBinding", 2) == null) { Report(Diagnostics.Skipped, attr, "binding on " + type.Name + "." + ln + ": not a BindableObject"); return; }
                    var b = BindingExpr(m, scope, attr);
                    if (b != null) Line(expr + ".SetBinding(" + bp + ", " + b + ");");
                    return;
                }
                var mv = MarkupValue(m, prop.Type, ln, scope, attr);
                if (mv == null) return;
                if (!CheckSettable(prop, attr, type)) return;
                Line(expr + "." + prop.Name + " = " + mv + ";");
                return;
            }
            if (!CheckSettable(prop, attr, type)) return;
            var literal = Literal(Markup.Unescape(value), prop.Type, prop.Name, attr);
            if (literal != null) Line(expr + "." + prop.Name + " = " + literal + ";");
        }

        private bool CheckSettable(IPropertySymbol prop, XObject at, INamedTypeSymbol type)
        {
            if (prop.SetMethod != null && IsAccessible(prop.SetMethod)) return true;
            Report(Diagnostics.UnknownMember, at, type.ToDisplayString(), prop.Name + " (read-only)");
            return false;
        }

        private static bool IsBinding(Markup m) => m.LocalName == "Binding";

        /// <summary>Value of a non-binding markup extension, or null when it is skipped (resources, styles, themes...).</summary>
        private string MarkupValue(Markup m, ITypeSymbol target, string propName, Scope scope, XObject at)
        {
            switch (m.LocalName)
            {
                case "Reference":
                {
                    var n = (m.Positional.FirstOrDefault() ?? m.Get("Name")) as string;
                    return RefExpr(n, scope, at);
                }
                case "Null":
                    return "null";
                case "Static":
                    return StaticExpr((m.Positional.FirstOrDefault() ?? m.Get("Member")) as string, at);
                case "Type":
                {
                    var tn = (m.Positional.FirstOrDefault() ?? m.Get("TypeName")) as string;
                    var t = tn == null ? null : ResolvePrefixedType(tn, at);
                    return t == null ? null : "typeof(" + t.ToDisplayString(Fq) + ")";
                }
                case "OnPlatform":
                {
                    var v = m.Get("Android") ?? m.Get("Default");
                    if (v is string s) return Literal(s, target, propName, at);
                    if (v is Markup inner && !IsBinding(inner)) return MarkupValue(inner, target, propName, scope, at);
                    return null;
                }
                case "OnIdiom":
                {
                    var v = m.Get("Phone") ?? m.Get("Default");
                    if (v is string s) return Literal(s, target, propName, at);
                    return null;
                }
                case "StaticResource":
                {
                    // only a resource emitted earlier in this file; others (e.g. application resources used by a page) are skipped
                    var key = (m.Positional.FirstOrDefault() ?? m.Get("Key")) as string;
                    if (key == null || !_resources.TryGetValue(key.Trim(), out var r)) return null;
                    var conv = _comp.ClassifyCommonConversion(r.Item2, target);
                    return conv.IsIdentity ? r.Item1 : conv.IsImplicit ? "((" + target.ToDisplayString(Fq) + ")" + r.Item1 + ")" : null;
                }
                default:
                    // DynamicResource, AppThemeBinding, TemplateBinding, custom extensions: ignored
                    return null;
            }
        }

        private string RefExpr(string name, Scope scope, XObject at)
        {
            if (name == null) { Report(Diagnostics.UnknownName, at, "(none)"); return null; }
            var v = scope.Lookup(name);
            if (v == null) Report(Diagnostics.UnknownName, at, name);
            return v;
        }

        private string StaticExpr(string member, XObject at)
        {
            if (member == null) return null;
            int dot = member.LastIndexOf('.');
            if (dot <= 0) { Report(Diagnostics.Parse, at, "x:Static needs Type.Member: " + member); return null; }
            var t = ResolvePrefixedType(member.Substring(0, dot), at);
            string mem = member.Substring(dot + 1);
            if (t == null) { Report(Diagnostics.UnresolvedType, at, member.Substring(0, dot), "x:Static"); return null; }
            if (!t.GetMembers(mem).Any(s => s.IsStatic)) { Report(Diagnostics.UnknownMember, at, t.ToDisplayString(), mem); return null; }
            return t.ToDisplayString(Fq) + "." + mem;
        }

        private string BindingExpr(Markup m, Scope scope, XObject at)
        {
            var bindingType = ResolveType(MauiNs, "Binding", at);
            string bt = bindingType != null ? bindingType.ToDisplayString(Fq) : "global::Microsoft.Maui.Controls.Binding";
            var pathObj = m.Positional.FirstOrDefault() ?? m.Get("Path");
            string path = pathObj as string;
            if (string.IsNullOrWhiteSpace(path)) path = ".";
            var args = new List<string> { Str(path.Trim()) };

            if (m.Get("Mode") is string mode && mode.Trim().Length > 0)
            {
                var modeType = ResolveType(MauiNs, "BindingMode", at);
                var lit = modeType != null ? Literal(mode.Trim(), modeType, "Mode", at) : "global::Microsoft.Maui.Controls.BindingMode." + mode.Trim();
                if (lit == null) return null;
                args.Add("mode: " + lit);
            }
            if (m.Get("StringFormat") is string fmt)
                args.Add("stringFormat: " + Str(fmt));
            var src = m.Get("Source");
            if (src != null)
            {
                string srcExpr = null;
                if (src is Markup sm)
                {
                    if (sm.LocalName == "Reference") srcExpr = RefExpr((sm.Positional.FirstOrDefault() ?? sm.Get("Name")) as string, scope, at);
                    else if (sm.LocalName == "Static") srcExpr = StaticExpr((sm.Positional.FirstOrDefault() ?? sm.Get("Member")) as string, at);
                    else { Report(Diagnostics.Skipped, at, "binding with Source={" + sm.Name + "}"); return null; }
                }
                else srcExpr = Str((string)src);
                if (srcExpr == null) return null;
                args.Add("source: " + srcExpr);
            }
            if (m.Get("RelativeSource") != null) { Report(Diagnostics.Skipped, at, "binding with RelativeSource"); return null; }
            // Converter / ConverterParameter / FallbackValue / TargetNullValue are ignored (converters come from resources).
            return "new " + bt + "(" + string.Join(", ", args) + ")";
        }

        // ------------------------------------------------------------------ helpers

        internal static string Str(string s) => SymbolDisplay.FormatLiteral(s, true);

        private string XAttr(XElement el, string name)
        {
            var a = el.Attribute(XName.Get(name, XNs)) ?? el.Attribute(XName.Get(name, XNs2006));
            return a?.Value.Trim();
        }

        private void Report(DiagnosticDescriptor d, XObject at, params object[] args)
        {
            var li = (IXmlLineInfo)at;
            _report(Diagnostic.Create(d, li != null && li.HasLineInfo() ? Diagnostics.At(_path, li.LineNumber, li.LinePosition) : Diagnostics.At(_path, 1, 1), args));
        }
    }
}
