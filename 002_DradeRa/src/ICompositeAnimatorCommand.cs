/*
 * Groups animator commands and exposes the child commands only as a read-only list.
 */
using System.Collections.Generic;

public interface ICompositeAnimatorCommand
{
    IReadOnlyList<IAnimatorCommand> Commands { get; }
}
