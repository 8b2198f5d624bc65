// Generator of the native stand-ins (stubs/native): the product's native libraries cannot be had.
// Run under Mono after the build, it loads the wrapper assemblies by reflection, collects every DllImport
// by library (lib<Name>.so) and writes one C++ file a library with a weak definition of each declared export
// (C signature matched to the managed one for aarch64). Bodies whose behaviour follows from the name and the
// signature (TypeOf, property Get/Set, collections, Create, CreateFromMemory/Save) go through the NCore stand-in's
// store (stubs/native/include/NCoreStub.h); any other export fails with NotImplemented. Hand-written strong
// definitions in stubs/native/<Name>/*.cpp override them. Then g++ links each library.
// Usage: mono NativeStandInGenerator.exe <stubs/native dir> <generated dir> <output dir> <assembly>...
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

namespace NativeStandInGenerator
{
	internal static class Program
	{
		// The libraries the wrapper assemblies load; NCore first (the others link to it).
		internal static readonly string[] Libraries = { "NCore", "NMedia", "NMediaProc", "NBiometrics", "NDevices", "NdmVirtual", "NBiometricClient", "NFaceVerification", "NCluster", "NLicensing" };

		private static int Main(string[] args)
		{
			if (args.Length < 3)
			{
				Console.Error.WriteLine("usage: NativeStandInGenerator <stubs/native dir> <generated dir> <output dir> <assembly>...");
				return 2;
			}
			string srcDir = Path.GetFullPath(args[0]), genDir = Path.GetFullPath(args[1]), outDir = Path.GetFullPath(args[2]);
			Directory.CreateDirectory(genDir);
			Directory.CreateDirectory(outDir);
			var model = new Model();
			foreach (string path in args.Skip(3))
			{
				model.Load(path);
			}
			model.Resolve();
			var libs = new List<string>();
			foreach (string lib in Libraries)
			{
				string file = Path.Combine(genDir, lib + ".gen.cpp");
				bool handWritten = Directory.Exists(Path.Combine(srcDir, lib)) && Directory.GetFiles(Path.Combine(srcDir, lib), "*.cpp", SearchOption.AllDirectories).Length > 0;
				if (!model.Exports.ContainsKey(lib) && !handWritten)
				{
					continue;
				}
				string text = new Emitter(model, lib).Emit(model.Exports.TryGetValue(lib, out var exports) ? exports : new List<Export>());
				if (!File.Exists(file) || File.ReadAllText(file) != text)
				{
					File.WriteAllText(file, text);
				}
				libs.Add(lib);
			}
			foreach (string warning in model.Warnings.Distinct())
			{
				Console.WriteLine("NativeStandInGenerator: warning: " + warning);
			}
			return Compiler.Build(srcDir, genDir, outDir, libs) ? 0 : 1;
		}
	}

	// One C type of a parameter, return value or struct field.
	internal enum Kind { Void, Int, F32, F64, Bool, Char, Object, String, Callback, IntPtr, SizeT, Ptr, Struct }

	internal sealed class CType
	{
		public Kind Kind;
		public string Decl;     // C type
		public int Size;        // bytes (Int, Bool, Char)
		public bool Signed;
		public Type Enum;       // enum type of an Int
		public bool ByRef;      // out/ref: Decl is a pointer to Elem
		public bool IsOut;
		public CType Elem;
		public Type Managed;

		public CType Value => ByRef ? Elem : this;

		// The NCoreStub.h store kind of a value of this type, or null if it cannot be stored.
		public string StoreKind
		{
			get
			{
				CType v = Value;
				switch (v.Kind)
				{
					case Kind.Int:
						return "NSK_" + (v.Signed ? "I" : "U") + (v.Size * 8);
					case Kind.F32: return "NSK_F32";
					case Kind.F64: return "NSK_F64";
					case Kind.Bool: return v.Size == 4 ? "NSK_BOOL" : "NSK_U" + (v.Size * 8);
					case Kind.Char: return "NSK_U" + (v.Size * 8);
					case Kind.Object: return "NSK_OBJ";
					case Kind.String: return "NSK_HSTR";
					case Kind.Callback: return "NSK_CB";
					case Kind.SizeT: return "NSK_U64";
					case Kind.Struct: return "NSK_BLOB";
					default: return null;
				}
			}
		}
	}

	internal sealed class Param
	{
		public string Name;
		public CType Type;
	}

	internal sealed class Signature
	{
		public CType Return;
		public List<Param> Params = new List<Param>();
		public MethodInfo Method;

		public string Key => Return.Decl + "(" + string.Join(",", Params.Select(p => p.Type.Decl)) + ")";

		// Prefers the overload that says most (handles, typed out/ref) over one of raw pointers.
		public int Score => Params.Sum(p => p.Type.Kind == Kind.Object || p.Type.Kind == Kind.String || p.Type.Kind == Kind.Callback ? 2
			: p.Type.ByRef ? (p.Type.Elem.Kind == Kind.Struct ? 3 : 2) : p.Type.Kind == Kind.IntPtr || p.Type.Kind == Kind.Ptr ? 0 : 1);
	}

	internal sealed class Export
	{
		public string Library, Name;
		public Signature Sig;
		public List<Signature> Others = new List<Signature>();
	}

	// The managed side: DllImports, types and struct layouts, by reflection.
	internal sealed class Model
	{
		public readonly Dictionary<string, List<Export>> Exports = new Dictionary<string, List<Export>>();
		public readonly Dictionary<string, Export> ByName = new Dictionary<string, Export>();
		public readonly List<string> Warnings = new List<string>();
		public readonly Dictionary<string, List<Type>> TypesByName = new Dictionary<string, List<Type>>();
		public readonly Dictionary<string, string> AssemblyVersions = new Dictionary<string, string>(); // library -> version
		public readonly Structs Structs;
		public HashSet<string> TypeNames = new HashSet<string>();

		public Model()
		{
			Structs = new Structs(this);
		}

		public void Load(string path)
		{
			string dir = Path.GetDirectoryName(Path.GetFullPath(path));
			AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
			{
				string candidate = Path.Combine(dir, new AssemblyName(e.Name).Name + ".dll");
				return File.Exists(candidate) ? Assembly.LoadFrom(candidate) : null;
			};
			Assembly assembly;
			try
			{
				assembly = Assembly.LoadFrom(path);
			}
			catch (Exception ex)
			{
				Warnings.Add(path + ": " + ex.Message);
				return;
			}
			Type[] types;
			try
			{
				types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException ex)
			{
				types = ex.Types.Where(t => t != null).ToArray();
				Warnings.Add(assembly.GetName().Name + ": some types did not load (" + ex.LoaderExceptions.FirstOrDefault()?.Message + ")");
			}
			foreach (Type type in types)
			{
				if (!TypesByName.TryGetValue(type.Name, out var list))
				{
					TypesByName[type.Name] = list = new List<Type>();
				}
				list.Add(type);
				MethodInfo[] methods;
				try
				{
					methods = type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				}
				catch (Exception ex)
				{
					Warnings.Add(type.FullName + ": " + ex.Message);
					continue;
				}
				foreach (MethodInfo method in methods.Where(m => (m.Attributes & MethodAttributes.PinvokeImpl) != 0))
				{
					AddImport(assembly, method);
				}
			}
		}

		private void AddImport(Assembly assembly, MethodInfo method)
		{
			var import = (DllImportAttribute)method.GetCustomAttributes(typeof(DllImportAttribute), false).FirstOrDefault();
			if (import == null)
			{
				Warnings.Add(method.DeclaringType.FullName + "." + method.Name + ": no DllImportAttribute");
				return;
			}
			string lib = Path.GetFileNameWithoutExtension(import.Value);
			if (lib.StartsWith("lib", StringComparison.Ordinal))
			{
				lib = lib.Substring(3);
			}
			lib = Program.Libraries.FirstOrDefault(l => string.Equals(l, lib, StringComparison.OrdinalIgnoreCase));
			if (lib == null)
			{
				return; // user32.dll and the like: not a stand-in
			}
			string name = import.EntryPoint ?? method.Name;
			Signature sig;
			try
			{
				sig = new Signature { Method = method, Return = Map(method.ReturnType, method.ReturnParameter, import.CharSet) };
				int i = 0;
				foreach (ParameterInfo p in method.GetParameters())
				{
					sig.Params.Add(new Param { Name = p.Name ?? "a" + i, Type = Map(p.ParameterType, p, import.CharSet) });
					i++;
				}
			}
			catch (Exception ex)
			{
				Warnings.Add(lib + "." + name + ": " + ex.Message);
				return;
			}
			if (!AssemblyVersions.ContainsKey(lib))
			{
				AssemblyVersions[lib] = assembly.GetName().Version?.ToString() ?? "1.0.0.0";
			}
			if (ByName.TryGetValue(name, out Export export))
			{
				if (export.Library != lib)
				{
					Warnings.Add(name + " is declared in " + export.Library + " and " + lib + "; kept in " + export.Library);
				}
				else if (sig.Key != export.Sig.Key && export.Others.Concat(new[] { export.Sig }).All(s => s.Key != sig.Key))
				{
					if (sig.Score > export.Sig.Score)
					{
						export.Others.Add(export.Sig);
						export.Sig = sig;
					}
					else
					{
						export.Others.Add(sig);
					}
				}
				return;
			}
			export = new Export { Library = lib, Name = name, Sig = sig };
			ByName[name] = export;
			if (!Exports.TryGetValue(lib, out var list))
			{
				Exports[lib] = list = new List<Export>();
			}
			list.Add(export);
		}

		public void Resolve()
		{
			TypeNames = new HashSet<string>(ByName.Keys.Where(n => n.EndsWith("TypeOf", StringComparison.Ordinal) && n.Length > 6).Select(n => n.Substring(0, n.Length - 6)));
			foreach (var list in Exports.Values)
			{
				list.Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));
			}
		}

		// The managed type that a TypeOf stands for: the declaring class if it bears the name, else a type of that name.
		public Type ManagedTypeOf(string typeName)
		{
			if (ByName.TryGetValue(typeName + "TypeOf", out var export) && export.Sig.Method.DeclaringType?.Name == typeName)
			{
				return export.Sig.Method.DeclaringType;
			}
			if (TypesByName.TryGetValue(typeName, out var types))
			{
				return types.FirstOrDefault(t => t.IsEnum) ?? types.FirstOrDefault(t => t.IsValueType) ?? types.First();
			}
			return null;
		}

		// The nearest managed base class that has a TypeOf of its own, else NObject.
		public string BaseTypeOf(string typeName)
		{
			if (typeName == "NObject")
			{
				return null;
			}
			Type type = ManagedTypeOf(typeName);
			if (type != null && type.IsClass)
			{
				for (Type b = type.BaseType; b != null; b = b.BaseType)
				{
					if (b.Name != typeName && TypeNames.Contains(b.Name))
					{
						return b.Name;
					}
				}
			}
			return "NObject";
		}

		private static T Attr<T>(ICustomAttributeProvider provider) where T : Attribute
		{
			try
			{
				return provider?.GetCustomAttributes(typeof(T), false).OfType<T>().FirstOrDefault();
			}
			catch
			{
				return null;
			}
		}

		// The C type of a parameter or return value as the marshaller passes it.
		public CType Map(Type t, ICustomAttributeProvider attrs, CharSet charSet)
		{
			if (t.IsByRef)
			{
				var p = attrs as ParameterInfo;
				CType elem;
				try
				{
					elem = Map(t.GetElementType(), attrs, charSet);
				}
				catch (NotSupportedException ex)
				{
					Warnings.Add(ex.Message + " (passed as void*)");
					return new CType { Kind = Kind.Ptr, Decl = "void*", Managed = t };
				}
				if (elem.Kind == Kind.Ptr && !t.GetElementType().IsValueType)
				{
					return new CType { Kind = Kind.Ptr, Decl = "void*", Managed = t };
				}
				return new CType { Kind = elem.Kind, Decl = elem.Decl + "*", ByRef = true, IsOut = p != null && p.IsOut && !p.IsIn, Elem = elem, Managed = t };
			}
			var marshalAs = Attr<MarshalAsAttribute>(attrs);
			if (t == typeof(void))
			{
				return new CType { Kind = Kind.Void, Decl = "void", Managed = t };
			}
			if (typeof(SafeHandle).IsAssignableFrom(t))
			{
				if (t.Name == "HNString")
				{
					return new CType { Kind = Kind.String, Decl = "HNString", Managed = t };
				}
				if (t.Name == "HNCallback")
				{
					return new CType { Kind = Kind.Callback, Decl = "HNCallback", Managed = t };
				}
				return new CType { Kind = Kind.Object, Decl = "HNObject", Managed = t };
			}
			if (t == typeof(IntPtr))
			{
				return new CType { Kind = Kind.IntPtr, Decl = "void*", Managed = t };
			}
			if (t == typeof(UIntPtr))
			{
				return new CType { Kind = Kind.SizeT, Decl = "size_t", Managed = t };
			}
			if (t.IsPointer || t.IsArray || t == typeof(string) || t == typeof(StringBuilder) || typeof(Delegate).IsAssignableFrom(t) || t.IsClass || t.IsInterface)
			{
				return new CType { Kind = Kind.Ptr, Decl = "void*", Managed = t };
			}
			if (t == typeof(bool))
			{
				UnmanagedType u = marshalAs?.Value ?? UnmanagedType.Bool;
				int size = u == UnmanagedType.U1 || u == UnmanagedType.I1 ? 1 : u == UnmanagedType.VariantBool ? 2 : 4;
				return new CType { Kind = Kind.Bool, Size = size, Decl = size == 4 ? "NBool" : size == 2 ? "int16_t" : "uint8_t", Managed = t };
			}
			if (t == typeof(char))
			{
				UnmanagedType? u = marshalAs?.Value;
				bool wide = charSet == CharSet.Unicode || u == UnmanagedType.U2 || u == UnmanagedType.I2;
				return new CType { Kind = Kind.Char, Size = wide ? 2 : 1, Decl = wide ? "NWChar" : "uint8_t", Managed = t };
			}
			if (t.IsEnum)
			{
				CType u = Map(System.Enum.GetUnderlyingType(t), null, charSet);
				u.Enum = t;
				u.Managed = t;
				return u;
			}
			if (t.IsPrimitive)
			{
				switch (System.Type.GetTypeCode(t))
				{
					case TypeCode.Byte: return Int(1, false, t);
					case TypeCode.SByte: return Int(1, true, t);
					case TypeCode.Int16: return Int(2, true, t);
					case TypeCode.UInt16: return Int(2, false, t);
					case TypeCode.Int32: return Int(4, true, t);
					case TypeCode.UInt32: return Int(4, false, t);
					case TypeCode.Int64: return Int(8, true, t);
					case TypeCode.UInt64: return Int(8, false, t);
					case TypeCode.Single: return new CType { Kind = Kind.F32, Decl = "float", Managed = t };
					case TypeCode.Double: return new CType { Kind = Kind.F64, Decl = "double", Managed = t };
				}
			}
			if (t.IsValueType)
			{
				string name = Structs.Define(t);
				if (name != null)
				{
					return new CType { Kind = Kind.Struct, Decl = name, Managed = t };
				}
				Warnings.Add("struct " + t.FullName + " has no marshalled layout (passed as a pointer-sized value)");
				return new CType { Kind = Kind.Ptr, Decl = "void*", Managed = t };
			}
			throw new NotSupportedException("no C type for " + t.FullName);
		}

		private static CType Int(int size, bool signed, Type t) => new CType { Kind = Kind.Int, Size = size, Signed = signed, Decl = (signed ? "int" : "uint") + (size * 8) + "_t", Managed = t };
	}

	// C structs matching the marshalled layout of by-value/by-ref managed structs (float-only ones stay HFAs).
	internal sealed class Structs
	{
		private sealed class Layout { public string Name; public int Size, Align; }

		private readonly Model _model;
		private readonly Dictionary<Type, Layout> _layouts = new Dictionary<Type, Layout>();
		public readonly List<KeyValuePair<Type, string>> Definitions = new List<KeyValuePair<Type, string>>(); // in dependency order
		public readonly HashSet<Type> Opaque = new HashSet<Type>(); // laid out as bytes alone (no fields f0, f1, ...)

		public Structs(Model model)
		{
			_model = model;
		}

		public string Define(Type t) => Get(t)?.Name;

		private Layout Get(Type t)
		{
			if (_layouts.TryGetValue(t, out Layout layout))
			{
				return layout;
			}
			int size;
			try
			{
				size = Marshal.SizeOf(t);
			}
			catch (Exception ex)
			{
				_model.Warnings.Add("struct " + t.FullName + ": " + ex.Message);
				return null;
			}
			string name = "GS_" + new string(t.FullName.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
			layout = new Layout { Name = name, Size = size, Align = 1 };
			_layouts[t] = layout;
			var charSet = t.StructLayoutAttribute?.CharSet ?? CharSet.Ansi;
			var fields = new List<Tuple<int, string, int, int>>(); // offset, declaration (with {0} for the name), size, align
			bool ok = true;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				int offset;
				try
				{
					offset = (int)Marshal.OffsetOf(t, f.Name);
				}
				catch
				{
					ok = false;
					break;
				}
				var field = FieldDecl(f, charSet);
				if (field == null)
				{
					ok = false;
					break;
				}
				fields.Add(Tuple.Create(offset, field.Item1, field.Item2, field.Item3));
			}
			var text = new StringBuilder();
			text.AppendLine("struct " + name + " /* " + t.FullName + " */");
			text.AppendLine("{");
			int cur = 0, align = 1, pad = 0;
			if (ok)
			{
				int n = 0;
				foreach (var f in fields.OrderBy(f => f.Item1))
				{
					if (f.Item1 < cur || f.Item1 % f.Item4 != 0)
					{
						ok = false;
						break;
					}
					if (f.Item1 > cur)
					{
						text.AppendLine("\tuint8_t pad" + pad++ + "[" + (f.Item1 - cur) + "];");
					}
					text.AppendLine("\t" + string.Format(f.Item2, "f" + n++) + ";");
					cur = f.Item1 + f.Item3;
					align = Math.Max(align, f.Item4);
				}
				if (ok && cur < size)
				{
					text.AppendLine("\tuint8_t pad" + pad++ + "[" + (size - cur) + "];");
					cur = size;
				}
				ok = ok && cur == size && size % align == 0 && fields.Count > 0;
			}
			if (!ok)
			{
				Opaque.Add(t);
				// Overlapping, packed or opaque layouts: the bytes alone, aligned as the biggest field would be.
				align = Math.Min(8, size >= 8 ? 8 : size >= 4 ? 4 : size >= 2 ? 2 : 1);
				text.Clear();
				text.AppendLine("struct __attribute__((aligned(" + align + "))) " + name + " /* " + t.FullName + " (opaque layout) */");
				text.AppendLine("{");
				text.AppendLine("\tuint8_t bytes[" + size + "];");
				if (size % align != 0)
				{
					align = 1;
					text.Clear();
					text.AppendLine("struct " + name + " /* " + t.FullName + " (opaque layout) */");
					text.AppendLine("{");
					text.AppendLine("\tuint8_t bytes[" + size + "];");
				}
			}
			text.AppendLine("};");
			text.AppendLine("static_assert(sizeof(" + name + ") == " + size + ", \"" + t.FullName + "\");");
			layout.Align = align;
			Definitions.Add(new KeyValuePair<Type, string>(t, text.ToString()));
			return layout;
		}

		// A field as the marshaller lays it out in a struct: declaration format, size, alignment.
		private Tuple<string, int, int> FieldDecl(FieldInfo f, CharSet charSet)
		{
			Type t = f.FieldType;
			MarshalAsAttribute marshalAs = null;
			System.Runtime.CompilerServices.FixedBufferAttribute fixedBuffer = null;
			try
			{
				marshalAs = f.GetCustomAttributes(typeof(MarshalAsAttribute), false).OfType<MarshalAsAttribute>().FirstOrDefault();
				fixedBuffer = f.GetCustomAttributes(typeof(System.Runtime.CompilerServices.FixedBufferAttribute), false).OfType<System.Runtime.CompilerServices.FixedBufferAttribute>().FirstOrDefault();
			}
			catch
			{
			}
			if (fixedBuffer != null)
			{
				var e = Scalar(fixedBuffer.ElementType, null, charSet);
				return e == null ? null : Tuple.Create(e.Item1 + " {0}[" + fixedBuffer.Length + "]", e.Item2 * fixedBuffer.Length, e.Item3);
			}
			if (marshalAs != null && marshalAs.Value == UnmanagedType.ByValTStr)
			{
				bool wide = charSet == CharSet.Unicode;
				return Tuple.Create((wide ? "NWChar" : "uint8_t") + " {0}[" + marshalAs.SizeConst + "]", marshalAs.SizeConst * (wide ? 2 : 1), wide ? 2 : 1);
			}
			if (marshalAs != null && marshalAs.Value == UnmanagedType.ByValArray && t.IsArray)
			{
				var e = Scalar(t.GetElementType(), null, charSet);
				return e == null ? null : Tuple.Create(e.Item1 + " {0}[" + marshalAs.SizeConst + "]", e.Item2 * marshalAs.SizeConst, e.Item3);
			}
			var s = Scalar(t, marshalAs, charSet);
			return s == null ? null : Tuple.Create(s.Item1 + " {0}", s.Item2, s.Item3);
		}

		private Tuple<string, int, int> Scalar(Type t, MarshalAsAttribute marshalAs, CharSet charSet)
		{
			if (t.IsEnum)
			{
				t = System.Enum.GetUnderlyingType(t);
			}
			if (t == typeof(bool))
			{
				UnmanagedType u = marshalAs?.Value ?? UnmanagedType.Bool;
				return u == UnmanagedType.U1 || u == UnmanagedType.I1 ? Tuple.Create("uint8_t", 1, 1) : u == UnmanagedType.VariantBool ? Tuple.Create("int16_t", 2, 2) : Tuple.Create("NBool", 4, 4);
			}
			if (t == typeof(char))
			{
				bool wide = charSet == CharSet.Unicode || marshalAs?.Value == UnmanagedType.U2 || marshalAs?.Value == UnmanagedType.I2;
				return wide ? Tuple.Create("NWChar", 2, 2) : Tuple.Create("uint8_t", 1, 1);
			}
			switch (System.Type.GetTypeCode(t))
			{
				case TypeCode.Byte: return Tuple.Create("uint8_t", 1, 1);
				case TypeCode.SByte: return Tuple.Create("int8_t", 1, 1);
				case TypeCode.Int16: return Tuple.Create("int16_t", 2, 2);
				case TypeCode.UInt16: return Tuple.Create("uint16_t", 2, 2);
				case TypeCode.Int32: return Tuple.Create("int32_t", 4, 4);
				case TypeCode.UInt32: return Tuple.Create("uint32_t", 4, 4);
				case TypeCode.Int64: return Tuple.Create("int64_t", 8, 8);
				case TypeCode.UInt64: return Tuple.Create("uint64_t", 8, 8);
				case TypeCode.Single: return Tuple.Create("float", 4, 4);
				case TypeCode.Double: return Tuple.Create("double", 8, 8);
			}
			if (t == typeof(IntPtr) || t == typeof(UIntPtr) || !t.IsValueType || t.IsPointer)
			{
				return Tuple.Create("void*", 8, 8);
			}
			Layout nested = Get(t);
			return nested == null ? null : Tuple.Create(nested.Name, nested.Size, nested.Align);
		}
	}

	// g++: NCore first, then the others in parallel, each linked to libNCore.so with RPATH $ORIGIN.
	internal static class Compiler
	{
		public static bool Build(string srcDir, string genDir, string outDir, List<string> libs)
		{
			// A library is linked once the stand-ins it links to (NCore, and any -l<Name> of its link.args) are built.
			var done = new HashSet<string>();
			var failed = new HashSet<string>();
			var left = new List<string>(libs);
			while (left.Count > 0)
			{
				var wave = left.Where(l => Needs(srcDir, l, libs).All(done.Contains)).ToList();
				if (wave.Count == 0)
				{
					Console.Error.WriteLine("NativeStandInGenerator: error: the stand-ins " + string.Join(", ", left) + " need each other or a library that failed");
					return false;
				}
				var results = new bool[wave.Count];
				Parallel.For(0, wave.Count, i => results[i] = BuildOne(srcDir, genDir, outDir, wave[i], Needs(srcDir, wave[i], libs).ToList()));
				for (int i = 0; i < wave.Count; i++)
				{
					(results[i] ? done : failed).Add(wave[i]);
					left.Remove(wave[i]);
				}
				if (failed.Count > 0)
				{
					return false;
				}
			}
			return true;
		}

		private static IEnumerable<string> Needs(string srcDir, string lib, List<string> libs)
		{
			if (lib != "NCore")
			{
				yield return "NCore";
			}
			string linkFile = Path.Combine(srcDir, lib, "link.args");
			if (File.Exists(linkFile))
			{
				foreach (string arg in File.ReadAllText(linkFile).Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
				{
					if (arg.StartsWith("-l") && arg.Substring(2) != lib && libs.Contains(arg.Substring(2)))
					{
						yield return arg.Substring(2);
					}
				}
			}
		}

		private static bool BuildOne(string srcDir, string genDir, string outDir, string lib, List<string> needs)
		{
			string output = Path.Combine(outDir, "lib" + lib + ".so");
			string libDir = Path.Combine(srcDir, lib);
			var sources = new List<string>();
			if (Directory.Exists(libDir))
			{
				sources.AddRange(Directory.GetFiles(libDir, "*.cpp", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal));
			}
			sources.Add(Path.Combine(genDir, lib + ".gen.cpp"));
			// Extra linker arguments of a library (e.g. -lpng), one file: stubs/native/<Name>/link.args
			string linkFile = Path.Combine(libDir, "link.args");
			string linkArgs = File.Exists(linkFile) ? string.Join(" ", File.ReadAllLines(linkFile).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#"))) : "";
			DateTime headers = new[] { libDir, Path.Combine(srcDir, "include"), Path.Combine(srcDir, "Generator") }.Where(Directory.Exists)
				.SelectMany(d => Directory.GetFiles(d, "*.h", SearchOption.AllDirectories)).Select(File.GetLastWriteTimeUtc).DefaultIfEmpty(DateTime.MinValue).Max();
			// One object a source (compiled again when it or a header changed), then the link.
			string objDir = Path.Combine(genDir, lib);
			Directory.CreateDirectory(objDir);
			var objects = sources.Select(src => Path.Combine(objDir, (src.StartsWith(libDir) ? src.Substring(libDir.Length + 1) : Path.GetFileName(src)).Replace('/', '_') + ".o")).ToList();
			var compiled = new bool[sources.Count];
			Parallel.For(0, sources.Count, i =>
			{
				DateTime obj = File.Exists(objects[i]) ? File.GetLastWriteTimeUtc(objects[i]) : DateTime.MinValue;
				compiled[i] = obj >= File.GetLastWriteTimeUtc(sources[i]) && obj >= headers
					|| Run("-std=c++17 -O1 -g0 -fPIC -w -I\"" + Path.Combine(srcDir, "include") + "\" -I\"" + Path.Combine(srcDir, "Generator") + "\" -c \"" + sources[i] + "\" -o \"" + objects[i] + "\"", objects[i]);
			});
			if (!compiled.All(c => c))
			{
				if (File.Exists(output))
				{
					File.Delete(output);
				}
				return false;
			}
			var inputs = new List<string>(objects);
			if (File.Exists(linkFile))
			{
				inputs.Add(linkFile);
			}
			inputs.AddRange(needs.Select(n => Path.Combine(outDir, "lib" + n + ".so")));
			if (File.Exists(output) && inputs.All(f => File.GetLastWriteTimeUtc(f) <= File.GetLastWriteTimeUtc(output)))
			{
				return true;
			}
			Console.WriteLine("NativeStandInGenerator: g++ lib" + lib + ".so (" + (sources.Count - 1) + " hand-written file(s))");
			return Run("-shared -o \"" + output + "\" " + string.Join(" ", objects.Select(o => "\"" + o + "\""))
				+ (lib != "NCore" ? " -L\"" + outDir + "\" -lNCore" : "") + " -Wl,-rpath,$ORIGIN -lpthread " + linkArgs, output);
		}

		// Runs g++; on failure prints its output and removes the half-made file.
		private static bool Run(string args, string output)
		{
			var psi = new ProcessStartInfo("g++", args) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
			using (Process p = Process.Start(psi))
			{
				var stderr = p.StandardError.ReadToEndAsync();
				string stdout = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				if (p.ExitCode == 0)
				{
					return true;
				}
				Console.Error.WriteLine("NativeStandInGenerator: error: g++ failed for " + Path.GetFileName(output) + ":");
				Console.Error.WriteLine(stdout + stderr.Result);
				if (File.Exists(output))
				{
					File.Delete(output);
				}
				return false;
			}
		}
	}
}
