/*
 * Carries one .NET compilation diagnostic from the SqlRace domain as an Atlas function build
 * error, with its file name, line, column, error number, text and warning flag. It wraps an
 * existing diagnostic or builds one from its parts. Every property reads through to the wrapped
 * object.
 */
using RENVINIX.Atlas.Api.Data.Functions;
using DotNetCompilationError_MESL = MESL.SqlRace.Domain.Functions.DotNetCompilation.DotNetCompilationError;

namespace RENVINIX.Atlas.Platform.Data.Functions
{
  internal sealed class DotNetCompilationError : IFunctionBuildError, ISqlRaceWrapper<DotNetCompilationError_MESL>
  {
    public DotNetCompilationError(DotNetCompilationError_MESL sqlRaceDotNetCompilationError)
    {
      Internal = sqlRaceDotNetCompilationError;
    }

    public DotNetCompilationError(string fileName, int line, int column, string errorNumber, string errorText)
    {
      Internal = new DotNetCompilationError_MESL(fileName, line, column, errorNumber, errorText);
    }

    public int Column => Internal.Column;

    public string ErrorNumber => Internal.ErrorNumber;

    public string ErrorText => Internal.ErrorText;

    public string FileName => Internal.FileName;

    public DotNetCompilationError_MESL Internal { get; }

    /// <summary>
    /// The five-part constructor does not pass this flag, so the value is whatever the domain
    /// object holds.
    /// </summary>
    public bool IsWarning => Internal.IsWarning;

    public int Line => Internal.Line;
  }
}
