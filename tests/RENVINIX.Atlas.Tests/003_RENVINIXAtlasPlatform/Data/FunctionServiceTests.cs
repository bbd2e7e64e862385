namespace RENVINIX.Atlas.Tests.Platform.Data;

using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data.Functions;
using RENVINIX.Atlas.Platform.Data.Adapters;
using RENVINIX.Atlas.Platform.Data.Functions;
using RENVINIX.Atlas.Tests.Api;

public class FunctionServiceTests
{
    private readonly FunctionService service = new(Fake<ILogger>.Create().Object, new TestSignalBus(), new FunctionManagerFactoryAdapter(), new FunctionFactoryAdapter());

    private IFunctionDefinition Define(string name, string code)
    {
        var function = this.service.CreateFunctionDefinition(new FunctionConstants().FdlUniqueId);
        function.Name = name;
        function.FunctionFolder = SessionFiles.NewFolder();
        function.AddInputParameterIdentifiers("vCar:Chassis");
        function.AddOutputParameterDefinition(new FunctionOutputParameterDefinition { Name = name });
        ((IFdlFunctionImplementationDefinition)function.ImplementationDefinition).FunctionCode = code;
        return function;
    }

    [Fact]
    public void AFunctionUsingAConstantIsValidatedBuiltAndSaved()
    {
        var added = new List<string>();
        this.service.ConstantAdded += (_, e) => added.Add(e.Identifier);
        this.service.AddConstantDefinition(new ConstantDefinition("kScale", ConstantType.UserDefined, "2", ConstantValueType.Scalar));
        Assert.Equal(new[] { "kScale" }, added);

        var function = this.Define("vScaled", "vCar_Chassis * kScale");
        Assert.Empty(this.service.Validate(function).Errors);
        Assert.Empty(this.service.BuildFunction(function).Errors);
        IFunctionDefinition saved = null;
        this.service.FunctionSaved += (_, e) => saved = e.FunctionDefinition;
        this.service.Save(function);
        Assert.Same(function, saved);
        Assert.True(File.Exists(function.FullFilePath));
        Assert.Contains(this.service.FunctionDefinitions, f => f.InstanceIdentifier == function.InstanceIdentifier);
    }

    [Fact]
    public void AFunctionThatDoesNotCompileIsReportedAsInvalid()
    {
        var function = this.Define("vBroken", "vCar_Chassis * (");
        Assert.NotEmpty(this.service.Validate(function).BuildResults.Errors);
        Assert.NotEmpty(this.service.BuildFunction(function).Errors);
    }
}
