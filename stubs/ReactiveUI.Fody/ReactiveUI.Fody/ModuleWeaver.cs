// Stand-in for ReactiveUI.Fody's weaver (not served here): each [Reactive] auto-property's setter becomes
// this.RaiseAndSetIfChanged(ref <backing field>, value, "<Name>"), so that it notifies ReactiveUI's bindings.
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace ReactiveUI.Fody
{
    public sealed class ModuleWeaver : BaseModuleWeaver
    {
        private const string ReactiveAttributeName = "ReactiveUI.Fody.Helpers.ReactiveAttribute";

        public override bool ShouldCleanReference => false;

        public override IEnumerable<string> GetAssembliesForScanning()
        {
            yield return "ReactiveUI";
        }

        public override void Execute()
        {
            var raiseAndSetIfChanged = ModuleDefinition.ImportReference(
                FindTypeDefinition("ReactiveUI.IReactiveObjectExtensions").Methods
                    .Single(m => m.Name == "RaiseAndSetIfChanged" && m.Parameters.Count == 4));

            // This stub weaves only [Reactive] properties. ReactiveUI.Fody also weaves
            // [ObservableAsProperty] properties, which are left untouched here.
            foreach (var type in ModuleDefinition.GetTypes())
            foreach (var property in type.Properties.Where(p => p.CustomAttributes.Any(a => a.AttributeType.FullName == ReactiveAttributeName)))
            {
                var backingField = type.Fields.SingleOrDefault(f => f.Name == $"<{property.Name}>k__BackingField");
                if (backingField == null || property.SetMethod == null)
                {
                    WriteError($"[Reactive] {type.FullName}.{property.Name} must be an auto-property with a setter.");
                    continue;
                }

                var raise = new GenericInstanceMethod(raiseAndSetIfChanged);
                raise.GenericArguments.Add(type);
                raise.GenericArguments.Add(property.PropertyType);

                var body = property.SetMethod.Body;
                body.Instructions.Clear();
                var il = body.GetILProcessor();
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldflda, backingField);
                il.Emit(OpCodes.Ldarg_1);
                il.Emit(OpCodes.Ldstr, property.Name);
                il.Emit(OpCodes.Call, raise);
                il.Emit(OpCodes.Pop);
                il.Emit(OpCodes.Ret);
                WriteDebug($"[Reactive] {type.FullName}.{property.Name} woven.");
            }
        }
    }
}
