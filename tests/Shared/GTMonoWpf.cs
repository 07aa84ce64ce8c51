using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace Tests.Shared
{
    /// <summary>
    /// Test helper for Mono, which has no WPF. Entity Framework reads every type of GARDENOR.exe
    /// (model building, migrations); there the views, windows and converters fail to load, since
    /// PresentationFramework, PresentationCore, System.Printing and
    /// System.DirectoryServices.AccountManagement are missing, and Mono's lazy Assembly.DefinedTypes
    /// lets that ReflectionTypeLoadException pass EF's own catch. The RENNELIO programs keep their
    /// logic in types nested in or beside WPF pages, in methods that name MessageBox or
    /// Application.Current, and Mono compiles no method that names a missing member. This resolves
    /// each referenced assembly that Mono lacks to an in-memory one holding the types of the names
    /// that the binaries in the test's folder use, as interfaces, value types or attributes where
    /// they use them so, with the members they call; every such member throws
    /// NotSupportedException, so no test relies on WPF and a path that really runs it still fails
    /// (GARDENOR's GTLangUtil.GetTranslation catches that of Application.Current and gives an
    /// empty text, so the code that asks the user or translates a text runs on).
    /// Mono keeps a type that failed to load as failed, so this is set up before any test runs: each
    /// test project names Framework in its own [assembly: Xunit.TestFramework].
    /// </summary>
    internal static class GTMonoWpf
    {
        public sealed class Framework : XunitTestFramework
        {
            public Framework(IMessageSink sink) : base(sink) => Install();
        }

        private static readonly Dictionary<string, Assembly> Made = new Dictionary<string, Assembly>();
        private static readonly Dictionary<string, Shape> Shapes = new Dictionary<string, Shape>();
        private static readonly Dictionary<string, string> FullNames = new Dictionary<string, string>();
        private static readonly Dictionary<string, TypeBuilder> Building = new Dictionary<string, TypeBuilder>();
        private static readonly HashSet<string> ValueTypes = new HashSet<string>();
        private static bool _installed;

        /// <summary>
        /// What the binaries tell of one referenced type: the constructors its attributes use, and
        /// the methods and fields they call on it (Parameters null for a field).
        /// </summary>
        private sealed class Shape
        {
            public bool Interface;
            public List<Func<Type>[]> Attribute;
            public readonly List<(string Name, bool Static, Func<Type> Type, Func<Type>[] Parameters)> Members =
                new List<(string, bool, Func<Type>, Func<Type>[])>();
        }

        public static void Install()
        {
            lock (Made)
            {
                if (_installed || Type.GetType("Mono.Runtime") == null)
                    return;
                _installed = true;
                var dir = AppDomain.CurrentDomain.BaseDirectory;
                foreach (var file in Directory.GetFiles(dir, "*.dll").Concat(Directory.GetFiles(dir, "*.exe")))
                    Collect(file);
                AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                {
                    lock (Made)
                        return Make(new AssemblyName(e.Name));
                };
            }
        }

        /// <summary>
        /// Builds the stand-in for a missing assembly. Value types that nothing calls a member of
        /// become int enums (MessageBoxResult, Visibility). The members that the binaries call throw
        /// NotSupportedException, so that the methods naming them compile while a path that really
        /// runs WPF still fails.
        /// </summary>
        private static Assembly Make(AssemblyName name)
        {
            if (Made.TryGetValue(name.Name, out var made))
                return made;
            var keys = Shapes.Keys.Where(x => x.StartsWith(name.Name + "|")).ToList();
            if (keys.Count == 0)
                return null;
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Run);
            var module = assembly.DefineDynamicModule(name.Name);
            foreach (var key in keys)
            {
                var shape = Shapes[key];
                var typeName = key.Split('|')[1];
                if (shape.Interface)
                    Building[key] = module.DefineType(typeName, TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract);
                else if (shape.Attribute != null)
                    Building[key] = module.DefineType(typeName, TypeAttributes.Public, typeof(Attribute));
                else if (ValueTypes.Contains(key) && shape.Members.Count > 0)
                    Building[key] = module.DefineType(typeName, TypeAttributes.Public | TypeAttributes.Sealed, typeof(ValueType));
                else if (ValueTypes.Contains(key))
                {
                    Building[key] = module.DefineType(typeName, TypeAttributes.Public | TypeAttributes.Sealed, typeof(Enum));
                    Building[key].DefineField("value__", typeof(int), FieldAttributes.Public | FieldAttributes.SpecialName | FieldAttributes.RTSpecialName);
                }
                else
                    Building[key] = module.DefineType(typeName, TypeAttributes.Public);
            }
            // Known before the members are made, which may name types of this assembly.
            Made[name.Name] = assembly;
            foreach (var key in keys.Where(x => !Shapes[x].Interface && Building[x].BaseType != typeof(Enum)))
            {
                var type = Building[key];
                foreach (var parameters in (Shapes[key].Attribute ?? new List<Func<Type>[]>()).Select(x => x.Select(t => t()).ToArray())
                    .Where(x => x.All(t => t != null)).GroupBy(x => string.Join(",", x.Select(t => t.ToString()))).Select(x => x.First()))
                {
                    var il = type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, parameters).GetILGenerator();
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Call, typeof(Attribute).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null));
                    il.Emit(OpCodes.Ret);
                }
                var done = new HashSet<string>();
                foreach (var member in Shapes[key].Members.Where(x => !(x.Name == ".ctor" && Shapes[key].Attribute != null)))
                {
                    var returns = member.Type();
                    var parameters = member.Parameters?.Select(x => x()).ToArray();
                    if (returns == null || parameters != null && parameters.Contains(null)
                        || !done.Add(member.Name + member.Static + returns + (parameters == null ? "" : "(" + string.Join(",", parameters.Select(x => x.ToString())) + ")")))
                        continue;
                    if (parameters == null)
                    {
                        type.DefineField(member.Name, returns, FieldAttributes.Public | FieldAttributes.Static);
                        continue;
                    }
                    var il = member.Name == ".ctor"
                        ? type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, parameters).GetILGenerator()
                        : type.DefineMethod(member.Name, MethodAttributes.Public | MethodAttributes.HideBySig | (member.Static ? MethodAttributes.Static : 0),
                            returns, parameters).GetILGenerator();
                    il.Emit(OpCodes.Ldstr, type.FullName + "." + member.Name + " is WPF, which Mono lacks");
                    il.Emit(OpCodes.Newobj, typeof(NotSupportedException).GetConstructor(new[] { typeof(string) }));
                    il.Emit(OpCodes.Throw);
                }
            }
            foreach (var key in keys)
                Building[key].CreateType();
            return assembly;
        }

        /// <summary>
        /// A type that a signature names: from the stand-in where its assembly is missing (made on
        /// the way if need be), else the real one; null where neither holds it.
        /// </summary>
        private static Type Resolve(string key)
        {
            var assembly = key.Split('|')[0];
            if (!Made.ContainsKey(assembly))
            {
                var type = Type.GetType(key.Split('|')[1] + ", " + FullNames[assembly]);
                if (!Made.ContainsKey(assembly))
                    return type;
            }
            return Building.TryGetValue(key, out var made) ? made : null;
        }

        private static void Collect(string file)
        {
            using (var pe = new PEReader(File.OpenRead(file)))
            {
                if (!pe.HasMetadata)
                    return;
                var reader = pe.GetMetadataReader();
                foreach (var handle in reader.TypeReferences)
                {
                    var key = Key(reader, handle);
                    if (key != null && !Shapes.ContainsKey(key))
                        Shapes[key] = new Shape();
                }
                foreach (var handle in reader.AssemblyReferences)
                {
                    var name = reader.GetAssemblyReference(handle).GetAssemblyName();
                    FullNames[name.Name] = name.FullName;
                }
                foreach (var attribute in reader.CustomAttributes.Select(reader.GetCustomAttribute))
                {
                    if (attribute.Constructor.Kind != HandleKind.MemberReference)
                        continue;
                    var constructor = reader.GetMemberReference((MemberReferenceHandle)attribute.Constructor);
                    if (constructor.Parent.Kind == HandleKind.TypeReference && Key(reader, (TypeReferenceHandle)constructor.Parent) is string key)
                        (Shapes[key].Attribute = Shapes[key].Attribute ?? new List<Func<Type>[]>())
                            .Add(constructor.DecodeMethodSignature(TypeProvider.Instance, null).ParameterTypes.ToArray());
                }
                foreach (var member in reader.MemberReferences.Select(reader.GetMemberReference))
                {
                    if (member.Parent.Kind != HandleKind.TypeReference || !(Key(reader, (TypeReferenceHandle)member.Parent) is string key))
                        continue;
                    var name = reader.GetString(member.Name);
                    if (member.GetKind() == MemberReferenceKind.Field)
                        Shapes[key].Members.Add((name, true, member.DecodeFieldSignature(TypeProvider.Instance, null), null));
                    else if (member.DecodeMethodSignature(TypeProvider.Instance, null) is var method && method.GenericParameterCount == 0)
                        Shapes[key].Members.Add((name, !method.Header.IsInstance, method.ReturnType, method.ParameterTypes.ToArray()));
                }
                foreach (var type in reader.TypeDefinitions.Select(reader.GetTypeDefinition))
                {
                    foreach (var impl in type.GetInterfaceImplementations().Select(reader.GetInterfaceImplementation))
                        if (impl.Interface.Kind == HandleKind.TypeReference && Key(reader, (TypeReferenceHandle)impl.Interface) is string key)
                            Shapes[key].Interface = true;
                    foreach (var field in type.GetFields())
                        reader.GetFieldDefinition(field).DecodeSignature(TypeProvider.Instance, null);
                }
            }
        }

        private static string Key(MetadataReader reader, TypeReferenceHandle handle)
        {
            var type = reader.GetTypeReference(handle);
            if (type.ResolutionScope.Kind != HandleKind.AssemblyReference)
                return null;
            var assembly = reader.GetString(reader.GetAssemblyReference((AssemblyReferenceHandle)type.ResolutionScope).Name);
            return assembly + "|" + reader.GetString(type.Namespace) + "." + reader.GetString(type.Name);
        }

        /// <summary>
        /// Notes the referenced types that a signature names as value types; gives each type of a
        /// signature as a function that finds it once the stand-ins are made (null: none is made).
        /// </summary>
        private sealed class TypeProvider : ISignatureTypeProvider<Func<Type>, object>
        {
            public static readonly TypeProvider Instance = new TypeProvider();

            public Func<Type> GetTypeFromReference(MetadataReader reader, TypeReferenceHandle handle, byte rawTypeKind)
            {
                var key = Key(reader, handle);
                if (key != null && rawTypeKind == (byte)SignatureTypeKind.ValueType)
                    ValueTypes.Add(key);
                return () => key == null ? null : Resolve(key);
            }

            public Func<Type> GetArrayType(Func<Type> elementType, ArrayShape shape) => () => elementType()?.MakeArrayType(shape.Rank);
            public Func<Type> GetByReferenceType(Func<Type> elementType) => () => elementType()?.MakeByRefType();
            public Func<Type> GetFunctionPointerType(MethodSignature<Func<Type>> signature) => () => null;
            public Func<Type> GetGenericInstantiation(Func<Type> genericType, ImmutableArray<Func<Type>> typeArguments) => () =>
            {
                var arguments = typeArguments.Select(x => x()).ToArray();
                return genericType() is Type type && type.IsGenericTypeDefinition && !arguments.Contains(null) ? type.MakeGenericType(arguments) : null;
            };
            public Func<Type> GetGenericMethodParameter(object genericContext, int index) => () => null;
            public Func<Type> GetGenericTypeParameter(object genericContext, int index) => () => null;
            public Func<Type> GetModifiedType(Func<Type> modifier, Func<Type> unmodifiedType, bool isRequired) => unmodifiedType;
            public Func<Type> GetPinnedType(Func<Type> elementType) => elementType;
            public Func<Type> GetPointerType(Func<Type> elementType) => () => elementType()?.MakePointerType();
            public Func<Type> GetPrimitiveType(PrimitiveTypeCode typeCode) => () => Type.GetType("System." + typeCode);
            public Func<Type> GetSZArrayType(Func<Type> elementType) => () => elementType()?.MakeArrayType();
            public Func<Type> GetTypeFromDefinition(MetadataReader reader, TypeDefinitionHandle handle, byte rawTypeKind) => () => null;
            public Func<Type> GetTypeFromSpecification(MetadataReader reader, object genericContext, TypeSpecificationHandle handle, byte rawTypeKind) => () => null;
        }
    }
}
