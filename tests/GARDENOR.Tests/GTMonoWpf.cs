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

[assembly: Xunit.TestFramework("GARDENOR.Tests.GTMonoWpf+Framework", "GARDENOR.Tests")]

namespace GARDENOR.Tests
{
    /// <summary>
    /// Test helper for Mono, which has no WPF. Entity Framework reads every type of GARDENOR.exe
    /// (model building, migrations); there the views, windows and converters fail to load, since
    /// PresentationFramework, PresentationCore, System.Printing and
    /// System.DirectoryServices.AccountManagement are missing, and Mono's lazy Assembly.DefinedTypes
    /// lets that ReflectionTypeLoadException pass EF's own catch. This resolves each referenced
    /// assembly that Mono lacks to an in-memory one holding empty types of the names that
    /// GARDENOR.exe and the stubs use in base types, interfaces and fields, so that those types
    /// load; value types become enums, so view models can hold WPF enum values such as
    /// Visibility. The one member given is System.Windows.Application.Current (null, as in a
    /// process without a WPF application), so that GTLangUtil.GetTranslation answers with its
    /// empty text. Mono keeps a type that failed to load as failed, so this is set up before any
    /// test runs.
    /// </summary>
    internal static class GTMonoWpf
    {
        public sealed class Framework : XunitTestFramework
        {
            public Framework(IMessageSink sink) : base(sink) => Install();
        }

        private static readonly Dictionary<string, Assembly> Made = new Dictionary<string, Assembly>();
        private static bool _installed;

        public static void Install()
        {
            lock (Made)
            {
                if (_installed || Type.GetType("Mono.Runtime") == null)
                    return;
                _installed = true;
                var attributes = new Dictionary<string, List<Type[]>>();
                var interfaces = new HashSet<string>();
                var valueTypes = new HashSet<string>();
                var names = new HashSet<string>();
                var dir = AppDomain.CurrentDomain.BaseDirectory;
                foreach (var file in Directory.GetFiles(dir, "*.dll").Append(Path.Combine(dir, "GARDENOR.exe")))
                    Collect(file, names, interfaces, valueTypes, attributes);
                AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                {
                    var name = new AssemblyName(e.Name);
                    lock (Made)
                    {
                        if (Made.TryGetValue(name.Name, out var made))
                            return made;
                        if (!names.Any(x => x.StartsWith(name.Name + "|")))
                            return null;
                        var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Run);
                        var module = assembly.DefineDynamicModule(name.Name);
                        foreach (var type in names.Where(x => x.StartsWith(name.Name + "|")))
                        {
                            if (interfaces.Contains(type))
                                module.DefineType(type.Split('|')[1], TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract).CreateType();
                            else if (attributes.TryGetValue(type, out var constructors))
                            {
                                var attribute = module.DefineType(type.Split('|')[1], TypeAttributes.Public, typeof(Attribute));
                                foreach (var parameters in constructors)
                                {
                                    var il = attribute.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, parameters).GetILGenerator();
                                    il.Emit(OpCodes.Ldarg_0);
                                    il.Emit(OpCodes.Call, typeof(Attribute).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null));
                                    il.Emit(OpCodes.Ret);
                                }
                                attribute.CreateType();
                            }
                            else if (valueTypes.Contains(type))
                                module.DefineEnum(type.Split('|')[1], TypeAttributes.Public, typeof(int)).CreateType();
                            else if (type == "PresentationFramework|System.Windows.Application")
                                DefineApplication(module);
                            else
                                module.DefineType(type.Split('|')[1], TypeAttributes.Public).CreateType();
                        }
                        return Made[name.Name] = assembly;
                    }
                };
            }
        }

        /// <summary>
        /// The application class with the members GTLangUtil.GetTranslation calls: as in a WPF
        /// process that made no Application, Current is null, so the program's own catch answers
        /// the translation with an empty text.
        /// </summary>
        private static void DefineApplication(ModuleBuilder module)
        {
            var application = module.DefineType("System.Windows.Application", TypeAttributes.Public);
            var current = application.DefineMethod("get_Current", MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.SpecialName, application, Type.EmptyTypes).GetILGenerator();
            current.Emit(OpCodes.Ldnull);
            current.Emit(OpCodes.Ret);
            var find = application.DefineMethod("TryFindResource", MethodAttributes.Public, typeof(object), new[] { typeof(object) }).GetILGenerator();
            find.Emit(OpCodes.Ldnull);
            find.Emit(OpCodes.Ret);
            application.CreateType();
        }

        private static void Collect(string file, HashSet<string> names, HashSet<string> interfaces, HashSet<string> valueTypes,
            Dictionary<string, List<Type[]>> attributes)
        {
            using (var pe = new PEReader(File.OpenRead(file)))
            {
                if (!pe.HasMetadata)
                    return;
                var reader = pe.GetMetadataReader();
                var provider = new KindProvider(valueTypes);
                foreach (var handle in reader.TypeReferences)
                {
                    var key = Key(reader, handle);
                    if (key != null)
                        names.Add(key);
                }
                foreach (var attribute in reader.CustomAttributes.Select(reader.GetCustomAttribute))
                {
                    if (attribute.Constructor.Kind != HandleKind.MemberReference)
                        continue;
                    var constructor = reader.GetMemberReference((MemberReferenceHandle)attribute.Constructor);
                    if (constructor.Parent.Kind == HandleKind.TypeReference && Key(reader, (TypeReferenceHandle)constructor.Parent) is string key)
                    {
                        var parameters = constructor.DecodeMethodSignature(provider, null).ParameterTypes.Cast<Type>().ToArray();
                        if (!attributes.TryGetValue(key, out var list))
                            attributes[key] = list = new List<Type[]>();
                        if (parameters.All(x => x != null) && !list.Any(x => x.SequenceEqual(parameters)))
                            list.Add(parameters);
                    }
                }
                foreach (var type in reader.TypeDefinitions.Select(reader.GetTypeDefinition))
                {
                    foreach (var impl in type.GetInterfaceImplementations().Select(reader.GetInterfaceImplementation))
                        if (impl.Interface.Kind == HandleKind.TypeReference && Key(reader, (TypeReferenceHandle)impl.Interface) is string key)
                            interfaces.Add(key);
                    foreach (var field in type.GetFields())
                        reader.GetFieldDefinition(field).DecodeSignature(provider, null);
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
        /// Notes the referenced types that a signature names as value types; gives the primitive
        /// types of an attribute constructor's parameters.
        /// </summary>
        private sealed class KindProvider : ISignatureTypeProvider<object, object>
        {
            private readonly HashSet<string> _valueTypes;

            public KindProvider(HashSet<string> valueTypes) => _valueTypes = valueTypes;

            public object GetTypeFromReference(MetadataReader reader, TypeReferenceHandle handle, byte rawTypeKind)
            {
                var key = Key(reader, handle);
                if (rawTypeKind == (byte)SignatureTypeKind.ValueType && key != null)
                    _valueTypes.Add(key);
                return key == "mscorlib|System.Type" ? typeof(Type) : null;
            }

            public object GetArrayType(object elementType, ArrayShape shape) => null;
            public object GetByReferenceType(object elementType) => null;
            public object GetFunctionPointerType(MethodSignature<object> signature) => null;
            public object GetGenericInstantiation(object genericType, ImmutableArray<object> typeArguments) => null;
            public object GetGenericMethodParameter(object genericContext, int index) => null;
            public object GetGenericTypeParameter(object genericContext, int index) => null;
            public object GetModifiedType(object modifier, object unmodifiedType, bool isRequired) => null;
            public object GetPinnedType(object elementType) => null;
            public object GetPointerType(object elementType) => null;
            public object GetPrimitiveType(PrimitiveTypeCode typeCode) => Type.GetType("System." + typeCode);
            public object GetSZArrayType(object elementType) => null;
            public object GetTypeFromDefinition(MetadataReader reader, TypeDefinitionHandle handle, byte rawTypeKind) => null;
            public object GetTypeFromSpecification(MetadataReader reader, object genericContext, TypeSpecificationHandle handle, byte rawTypeKind) => null;
        }
    }
}
