/// <summary>
/// Animator command that runs on a read-only context and exposes the parameter it references.
/// </summary>
public interface IAnimatorCommand
{
    void Execute(in AnimatorCommandContext context);
    string ReferencedParameter { get; }
}
