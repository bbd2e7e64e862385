/*
 * Checks the two delegate commands. On the untyped one, the IsEnabled override beats the
 * predicate. The typed one's Execute skips its predicate and turns a null parameter into the
 * type's default value.
 */
namespace RENVINIX.Atlas.Tests.ApiPresentation;

using RENVINIX.Atlas.Api.Presentation.Commands;

public class DelegateCommandTests
{
    [Fact]
    public void IsEnabledOverridesThePredicateAndExecuteRefusesADisallowedCommand()
    {
        var runs = 0;
        // The predicate always allows, so every refusal below comes from IsEnabled.
        var command = new DelegateCommand(() => runs++, () => true);

        Assert.True(command.TryExecute());

        command.IsEnabled = false;
        Assert.False(command.CanExecute());
        Assert.False(command.TryExecute());
        // Execute throws InvalidOperationException on a refused command, where TryExecute returns
        // false.
        Assert.Throws<InvalidOperationException>(() => command.Execute());

        // Clearing the override hands the decision back to the predicate.
        command.IsEnabled = null;
        command.Execute();
        // There are two runs: the first TryExecute and this Execute. The refused calls in between
        // did not run the action.
        Assert.Equal(2, runs);
    }

    [Fact]
    public void TypedCommandAsksThePredicateButExecutesWithoutIt()
    {
        var executed = new List<int>();
        var command = new DelegateCommand<int>(executed.Add, value => value > 0);

        Assert.True(command.CanExecute(3));
        Assert.False(command.CanExecute(-1));

        // The typed Execute does not check CanExecute.
        command.Execute(-1);
        Assert.Equal(new[] { -1 }, executed);

        // With no predicate, the typed command can always execute.
        Assert.True(new DelegateCommand<string>(_ => { }).CanExecute("anything"));
    }

    [Fact]
    public void NullParameterExecutesTheTypedCommandWithTheDefaultValue()
    {
        var executed = new List<int>();
        // The call goes through ICommand so the object parameter can be null; for int the action
        // then receives 0.
        System.Windows.Input.ICommand command = new DelegateCommand<int>(executed.Add);

        command.Execute(null);

        Assert.Equal(new[] { 0 }, executed);
    }
}
