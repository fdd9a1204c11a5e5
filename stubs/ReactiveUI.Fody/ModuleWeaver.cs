// Stand-in for the ReactiveUI.Fody weaver. On ReactiveUI objects (IReactiveObject) it rewrites:
// - a [Reactive] auto-property's setter to this.RaiseAndSetIfChanged(ref backingField, value, "Name"), so setting it
//   raises PropertyChanging/PropertyChanged when the value changes;
// - an [ObservableAsProperty] get-only auto-property to read an ObservableAsPropertyHelper<T> field that it adds
//   (named by ObservableAsPropertyAttribute.HelperFieldName) and that ToPropertyEx sets; until then it reads the
//   backing field's default.
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

namespace ReactiveUI.Fody
{
    public class ModuleWeaver : BaseModuleWeaver
    {
        private const string ReactiveAttribute = "ReactiveUI.Fody.Helpers.ReactiveAttribute";
        private const string ObservableAsPropertyAttribute = "ReactiveUI.Fody.Helpers.ObservableAsPropertyAttribute";

        public override IEnumerable<string> GetAssembliesForScanning()
        {
            yield return "ReactiveUI";
        }

        public override bool ShouldCleanReference => false;

        public override void Execute()
        {
            foreach (var type in ModuleDefinition.GetTypes().Where(t => t.IsClass))
            {
                foreach (var property in type.Properties.ToList())
                {
                    var reactive = HasAttribute(property, ReactiveAttribute);
                    var observable = HasAttribute(property, ObservableAsPropertyAttribute);
                    if (!reactive && !observable)
                        continue;
                    if (!IsReactiveObject(type))
                    {
                        WriteError($"{type.FullName}.{property.Name}: [Reactive]/[ObservableAsProperty] need a class that implements IReactiveObject.");
                        continue;
                    }

                    var backingField = type.Fields.FirstOrDefault(f => f.Name == $"<{property.Name}>k__BackingField");
                    if (backingField == null || property.GetMethod == null)
                    {
                        WriteError($"{type.FullName}.{property.Name}: [Reactive]/[ObservableAsProperty] need an auto-property.");
                        continue;
                    }

                    if (reactive)
                        WeaveReactive(type, property, backingField);
                    else
                        WeaveObservableAsProperty(type, property, backingField);
                }
            }
        }

        private static bool HasAttribute(PropertyDefinition property, string attributeName) =>
            property.CustomAttributes.Any(a => a.AttributeType.FullName == attributeName);

        private static bool IsReactiveObject(TypeDefinition type)
        {
            for (var current = type; current != null; current = current.BaseType?.Resolve())
            {
                if (current.FullName == "ReactiveUI.IReactiveObject"
                    || current.Interfaces.Any(i => i.InterfaceType.FullName == "ReactiveUI.IReactiveObject"))
                    return true;
            }
            return false;
        }

        /// <summary>The type as seen from its own members: generic types are closed over their own parameters.</summary>
        private static TypeReference SelfReference(TypeDefinition type)
        {
            if (!type.HasGenericParameters)
                return type;
            var self = new GenericInstanceType(type);
            foreach (var parameter in type.GenericParameters)
                self.GenericArguments.Add(parameter);
            return self;
        }

        private static FieldReference FieldOfSelf(FieldDefinition field, TypeReference self) =>
            self is GenericInstanceType ? new FieldReference(field.Name, field.FieldType, self) : (FieldReference)field;

        private static void ClearBody(MethodDefinition method)
        {
            method.Body.Instructions.Clear();
            method.Body.Variables.Clear();
            method.Body.ExceptionHandlers.Clear();
            method.DebugInformation.SequencePoints.Clear();
        }

        private void WeaveReactive(TypeDefinition type, PropertyDefinition property, FieldDefinition backingField)
        {
            var setter = property.SetMethod;
            if (setter == null)
            {
                WriteError($"{type.FullName}.{property.Name}: [Reactive] needs a setter.");
                return;
            }

            var self = SelfReference(type);
            var raiseAndSet = ModuleDefinition.ImportReference(FindTypeDefinition("ReactiveUI.IReactiveObjectExtensions")
                .Methods.Single(m => m.Name == "RaiseAndSetIfChanged"));
            var call = new GenericInstanceMethod(raiseAndSet);
            call.GenericArguments.Add(self);
            call.GenericArguments.Add(property.PropertyType);

            ClearBody(setter);
            var il = setter.Body.GetILProcessor();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldflda, FieldOfSelf(backingField, self));
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldstr, property.Name);
            il.Emit(OpCodes.Call, call);
            il.Emit(OpCodes.Pop);
            il.Emit(OpCodes.Ret);
        }

        private void WeaveObservableAsProperty(TypeDefinition type, PropertyDefinition property, FieldDefinition backingField)
        {
            var self = SelfReference(type);
            var helperDefinition = FindTypeDefinition("ReactiveUI.ObservableAsPropertyHelper`1");
            var helperType = ModuleDefinition.ImportReference(helperDefinition).MakeGenericInstanceType(property.PropertyType);
            var valueGetter = ModuleDefinition.ImportReference(helperDefinition.Properties.Single(p => p.Name == "Value").GetMethod);
            var getValue = new MethodReference(valueGetter.Name, valueGetter.ReturnType, helperType)
            {
                HasThis = valueGetter.HasThis,
                ExplicitThis = valueGetter.ExplicitThis,
                CallingConvention = valueGetter.CallingConvention
            };

            var helperField = new FieldDefinition(
                "<" + property.Name + ">k__PropertyHelper", FieldAttributes.Private, helperType);
            type.Fields.Add(helperField);
            var helper = FieldOfSelf(helperField, self);

            var getter = property.GetMethod;
            ClearBody(getter);
            var il = getter.Body.GetILProcessor();
            var hasHelper = il.Create(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, helper);
            il.Emit(OpCodes.Brtrue_S, hasHelper);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, FieldOfSelf(backingField, self));
            il.Emit(OpCodes.Ret);
            il.Append(hasHelper);
            il.Emit(OpCodes.Ldfld, helper);
            il.Emit(OpCodes.Callvirt, getValue);
            il.Emit(OpCodes.Ret);
        }
    }
}
