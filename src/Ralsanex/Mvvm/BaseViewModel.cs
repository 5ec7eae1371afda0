/*
 * Empty base for view models, inheriting property notification and chained disposal from
 * NotifierObject.
 */
namespace Ralsanex.Mvvm {
    public abstract class BaseViewModel : NotifierObject {
    }
}
