// Build step: Mono 6.8 aborts on any field, local or parameter whose type is a pointer to a
// function pointer. This rewrites exactly those types, in the assembly given and in its references
// to other members, to pointers to IntPtr: the same size and the same code.
using System.Linq;
using Mono.Cecil;

var module = ModuleDefinition.ReadModule(args[0], new ReaderParameters { ReadWrite = true });
var intPtr = module.TypeSystem.IntPtr;
int changed = 0;

TypeReference Rewrite(TypeReference type)
{
    if (type is PointerType pointer)
    {
        if (pointer.ElementType is FunctionPointerType)
        {
            changed++;
            return new PointerType(intPtr);
        }
        var element = Rewrite(pointer.ElementType);
        return element == pointer.ElementType ? type : new PointerType(element);
    }
    return type;
}

void RewriteMethod(IMethodSignature method)
{
    method.ReturnType = Rewrite(method.ReturnType);
    foreach (var parameter in method.Parameters)
        parameter.ParameterType = Rewrite(parameter.ParameterType);
}

foreach (var type in module.GetTypes())
{
    foreach (var field in type.Fields)
        field.FieldType = Rewrite(field.FieldType);
    foreach (var method in type.Methods)
    {
        RewriteMethod(method);
        if (method.HasBody)
            foreach (var local in method.Body.Variables)
                local.VariableType = Rewrite(local.VariableType);
    }
}
foreach (var member in module.GetMemberReferences().ToList())
{
    if (member is FieldReference field)
        field.FieldType = Rewrite(field.FieldType);
    else if (member is MethodReference method)
        RewriteMethod(method);
}
if (changed > 0)
    module.Write();
System.Console.WriteLine($"FnPtrRewrite: {changed} type(s) rewritten in {args[0]}");
