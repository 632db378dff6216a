// Stand-in for UNet's weaver (Unity weaves the game's scripts after they compile): a build step on Game.dll that puts
// at the top of each [Command] and [ClientRpc] method a call into the UNet stand-in,
//     if (SendCommand("CmdX", new object[] { a, b })) return;     (SendRpc for a ClientRpc)
// which, on the wrong side, sends the call (see NetworkBehaviour) and returns. An assembly is woven once.
using System;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

static class Weaver
{
    const string Marker = "<UNetWoven>";

    static int Main(string[] args)
    {
        string path = args[0], pdb = Path.ChangeExtension(path, ".pdb");
        bool symbols = File.Exists(pdb);
        var read = new ReaderParameters { ReadSymbols = symbols };
        if (symbols) read.SymbolStream = new MemoryStream(File.ReadAllBytes(pdb));
        using var module = ModuleDefinition.ReadModule(new MemoryStream(File.ReadAllBytes(path)), read);
        if (module.Types.Any(t => t.Name == Marker)) return 0;

        var behaviour = module.GetTypeReferences().First(t => t.FullName == "UnityEngine.Networking.NetworkBehaviour");
        int woven = 0;
        foreach (var method in module.GetTypes().SelectMany(t => t.Methods).ToList())
            foreach (var attribute in method.CustomAttributes)
            {
                string name = attribute.AttributeType.FullName;
                if (name != "UnityEngine.Networking.CommandAttribute" && name != "UnityEngine.Networking.ClientRpcAttribute") continue;
                var send = new MethodReference(name.EndsWith("CommandAttribute") ? "SendCommand" : "SendRpc", module.TypeSystem.Boolean, behaviour) { HasThis = true };
                send.Parameters.Add(new ParameterDefinition(module.TypeSystem.String));
                send.Parameters.Add(new ParameterDefinition(new ArrayType(module.TypeSystem.Object)));
                Weave(method, send, module);
                woven++;
            }
        module.Types.Add(new TypeDefinition("", Marker, TypeAttributes.NotPublic | TypeAttributes.Abstract | TypeAttributes.Sealed, module.TypeSystem.Object));
        module.Write(path, new WriterParameters { WriteSymbols = symbols });
        Console.WriteLine("Weaver: " + woven + " [Command] and [ClientRpc] methods of " + Path.GetFileName(path) + " woven.");
        return 0;
    }

    static void Weave(MethodDefinition method, MethodReference send, ModuleDefinition module)
    {
        var body = method.Body;
        body.SimplifyMacros();
        var il = body.GetILProcessor();
        var first = body.Instructions[0];
        void Add(Instruction i) { il.InsertBefore(first, i); }
        Add(il.Create(OpCodes.Ldarg_0));
        Add(il.Create(OpCodes.Ldstr, method.Name));
        Add(il.Create(OpCodes.Ldc_I4, method.Parameters.Count));
        Add(il.Create(OpCodes.Newarr, module.TypeSystem.Object));
        foreach (var p in method.Parameters)
        {
            Add(il.Create(OpCodes.Dup));
            Add(il.Create(OpCodes.Ldc_I4, p.Index));
            Add(il.Create(OpCodes.Ldarg, p));
            if (p.ParameterType.IsValueType) Add(il.Create(OpCodes.Box, p.ParameterType));
            Add(il.Create(OpCodes.Stelem_Ref));
        }
        Add(il.Create(OpCodes.Call, send));
        Add(il.Create(OpCodes.Brfalse, first));
        Add(il.Create(OpCodes.Ret));
        body.OptimizeMacros();
    }
}
