/*
 * Supplies the fields to display as a list of untyped objects.
 */
using System.Collections.Generic;

public interface IDefinition
{
    List<object> GetDisplayableFields();
}
