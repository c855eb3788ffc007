/// <summary>
/// The stack of open screens that IScreen.Process is handed. Nothing in the game implements IScreen or opens a
/// screen, so nothing is ever pushed: the type is all that is used.
/// </summary>
public class MenuStack
{
}
