/*
 * Declares a contract that implementers satisfy by returning a picker theme as a nullable integer.
 */
namespace SolmeTix
{
    public interface IDateTimePickerAdapter
    { 
        /// <summary>
        /// Callers must handle a null result.
        /// </summary>
        int? GetPickerTheme();
    }
}
