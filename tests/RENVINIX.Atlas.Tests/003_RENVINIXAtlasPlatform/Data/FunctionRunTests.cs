/*
 * Runs a .NET function definition through the function service over the data of a loaded session.
 * The constructor builds a definition named vDoubled that reads vCar:Chassis and uses Doubled as
 * its code. Dispose removes that definition after each test. Each test builds the function first
 * and then calls RunOnNewSession, which loads a new session and reads vDoubled:Functions over a
 * fixed window.
 */
namespace RENVINIX.Atlas.Tests.Platform.Data;

using RENVINIX.Atlas.Api.Data.Functions;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Platform.Data.Functions;

public sealed class FunctionRunTests : IDisposable
{
    private readonly IFunctionService service = ProgramServices.Resolve<IFunctionService>();
    private readonly IFunctionDefinition function;

    public FunctionRunTests()
    {
        var constants = ProgramServices.Resolve<IFunctionConstants>();
        // DotNetUniqueId gives a .NET implementation definition, which is what makes the cast to
        // IDotNetFunctionImplementationDefinition below valid.
        this.function = this.service.CreateFunctionDefinition(constants.DotNetUniqueId);
        this.function.Name = "vDoubled";
        this.function.AddInputParameterIdentifiers("vCar:Chassis");
        // The output is read back under "vDoubled:Functions", both in RunOnNewSession and in
        // Doubled.Execute.
        this.function.AddOutputParameterDefinition(new FunctionOutputParameterDefinition { Name = "vDoubled", Description = "vDoubled", ApplicationName = constants.FunctionsApplication });
        ((IDotNetFunctionImplementationDefinition)this.function.ImplementationDefinition).Function = new Doubled();
    }

    /// <summary>
    /// Reads at most 100 samples from 2.0 s to 2.4 s after Start. At one sample every 100 ms that
    /// window holds indexes 20 to 24, five values.
    /// </summary>
    private static async Task<IReadOnlyList<double>> RunOnNewSession()
    {
        var composite = await ProgramServices.LoadFileAsync(SessionFiles.Write(SessionFiles.NewFolder()).File);
        var pda = ProgramServices.Resolve<IPdaService>().GetCompositePda(composite.Key, "vDoubled:Functions");
        var values = pda.GetSamples(100, SessionFiles.Start + 2_000_000_000L, SessionFiles.Start + 2_400_000_000L);
        // Data can be longer than the number of samples returned, so only SampleCount values are
        // taken.
        return values.Data.Take(values.SampleCount).ToList();
    }

    /// <summary>Listing the functions wraps them again, which must keep the function's code.</summary>
    [Fact]
    public async Task ADotNetFunctionComputesItsOutputOverALoadedSessionsDataOnceListed()
    {
        // An empty error list means the build succeeded, after which the definition appears in
        // FunctionDefinitions.
        Assert.Empty(this.service.BuildFunction(this.function).Errors);
        Assert.Contains(this.service.FunctionDefinitions, f => f.Name == "vDoubled");

        // vCar = sample index at 10 Hz: samples 20 to 24 doubled (no constant: the default gain).
        Assert.Equal(new double[] { 40, 42, 44, 46, 48 }, await RunOnNewSession());
    }

    [Fact]
    public async Task ADotNetFunctionReadsADefinedConstant()
    {
        // Defines kDoubledGain as 3, so GetConstant returns it and the gain of 2 is no longer
        // used: 20 × 3 = 60 through 24 × 3 = 72.
        this.service.AddConstantDefinition(new ConstantDefinition("kDoubledGain", ConstantType.UserDefined, "3", ConstantValueType.Scalar));
        try
        {
            Assert.Empty(this.service.BuildFunction(this.function).Errors);
            Assert.Equal(new double[] { 60, 63, 66, 69, 72 }, await RunOnNewSession());
        }
        finally
        {
            // Removed in finally so later tests run with the gain of 2.
            this.service.RemoveConstantDefinition("kDoubledGain");
        }
    }

    [Fact]
    public void AFunctionDefinedWithTheFactorysDefaultCalculationModeCalculatesAtEachSamplePoint()
    {
        var calculationMode = ProgramServices.Resolve<IFunctionsFactory>().CreateCalculationModeInfoDefinition();
        // Builds a second definition with the factory's calculation mode, separate from the one
        // made in the constructor.
        var defined = this.service.CreateFunctionDefinition(ProgramServices.Resolve<IFunctionConstants>().DotNetUniqueId, FunctionMode.DotNet, calculationMode);
        // Removed at once; only the mode on the returned object is checked afterwards.
        this.service.RemoveFunction(defined);
        Assert.Equal(CalculationMode.EachSamplePoint, defined.CalculationModeInfoDefinition.Mode);
    }

    /// <summary>
    /// Removes the constructor's definition so that vDoubled does not carry over into the next
    /// test's instance.
    /// </summary>
    public void Dispose() => this.service.RemoveFunction(this.function);

    /// <summary>vCar times the constant kDoubledGain, or twice vCar without it.</summary>
    private sealed class Doubled : IDotNetFunction
    {
        public string Name => "vDoubled";

        /// <summary>
        /// Finds the input and output by their identifiers, then writes one output sample for each
        /// input timestamp, at the same timestamp.
        /// </summary>
        public void Execute(IExecutionContext executionContext)
        {
            var input = executionContext.FunctionInput;
            var values = input.Values[input.InputParameterIndexes["vCar:Chassis"]];
            // GetConstant gives null when kDoubledGain is not defined, and then the gain is 2.
            var gain = executionContext.GetConstant("kDoubledGain") ?? 2;
            var output = executionContext.FunctionOutput.OutputParametersData[executionContext.FunctionOutput.OutputParameterIndexes["vDoubled:Functions"]];
            for (var i = 0; i < input.Timestamps.Length; i++)
            {
                // values shares its indexing with Timestamps, so sample i is written at timestamp
                // i.
                output.Write(input.Timestamps[i], values[i] * gain);
            }
        }
    }
}
