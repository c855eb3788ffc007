using System.Collections.Generic;

/// <summary>
/// The stack of open screens: the one on top processes the input and may push or pop screens.
/// </summary>
public class MenuStack
{
    private Stack<IScreen> screens = new Stack<IScreen>();

    public void Push(IScreen screen)
    {
        screens.Push(screen);
    }

    public IScreen Pop()
    {
        return screens.Count > 0 ? screens.Pop() : null;
    }

    public void Process()
    {
        if (screens.Count > 0)
            screens.Peek().Process(this);
    }
}
