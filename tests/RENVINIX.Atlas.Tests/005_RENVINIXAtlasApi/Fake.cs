namespace RENVINIX.Atlas.Tests.Api;

using System.Reflection;

/// <summary>
/// Test double for the platform interfaces the API classes talk to: properties and methods answer
/// from what the test sets up (default values otherwise), and event handlers are kept so the test
/// can raise the events.
/// </summary>
public class Fake<T> : DispatchProxy where T : class
{
    private readonly Dictionary<string, Func<object[], object>> answers = new();
    private readonly Dictionary<string, Delegate> handlers = new();

    public static Fake<T> Create()
    {
        var proxy = DispatchProxy.Create<T, Fake<T>>();
        var fake = (Fake<T>)(object)proxy;
        fake.Object = proxy;
        return fake;
    }

    public T Object { get; private set; }

    /// <summary>
    /// Answers the property getter or method of that name.
    /// </summary>
    public Fake<T> Answer(string member, object value) => this.Answer(member, _ => value);

    public Fake<T> Answer(string member, Func<object[], object> answer)
    {
        this.answers[member] = answer;
        return this;
    }

    public void Raise(string eventName, object sender, EventArgs args)
    {
        if (this.handlers.TryGetValue(eventName, out var handler))
        {
            handler.DynamicInvoke(sender, args);
        }
    }

    public int HandlerCount(string eventName) =>
        this.handlers.TryGetValue(eventName, out var handler) && handler != null ? handler.GetInvocationList().Length : 0;

    protected override object Invoke(MethodInfo targetMethod, object[] args)
    {
        var name = targetMethod.Name;
        if (name.StartsWith("add_"))
        {
            this.handlers.TryGetValue(name[4..], out var existing);
            this.handlers[name[4..]] = Delegate.Combine(existing, (Delegate)args[0]);
            return null;
        }

        if (name.StartsWith("remove_"))
        {
            this.handlers.TryGetValue(name[7..], out var existing);
            this.handlers[name[7..]] = Delegate.Remove(existing, (Delegate)args[0]);
            return null;
        }

        var key = name.StartsWith("get_") ? name[4..] : name;
        if (this.answers.TryGetValue(key, out var answer))
        {
            return answer(args);
        }

        var returnType = targetMethod.ReturnType;
        return returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null;
    }
}
