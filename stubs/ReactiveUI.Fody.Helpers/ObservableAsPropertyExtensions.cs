// Stand-in for ReactiveUI.Fody.Helpers.ObservableAsPropertyExtensions (ReactiveUI.Fody.Helpers): ToPropertyEx feeds an
// [ObservableAsProperty] property from an observable, through the helper field the ReactiveUI.Fody weaver added.
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace ReactiveUI.Fody.Helpers
{
    public static class ObservableAsPropertyExtensions
    {
        /// <summary>
        /// Makes the property take each value the observable gives, raising PropertyChanged for it on source.
        /// A later call for the same property replaces the earlier source.
        /// </summary>
        public static ObservableAsPropertyHelper<TRet> ToPropertyEx<TObj, TRet>(
            this IObservable<TRet> item, TObj source, Expression<Func<TObj, TRet>> property)
            where TObj : ReactiveObject
        {
            if (!(property.Body is MemberExpression member) || !(member.Member is PropertyInfo propertyInfo))
                throw new ArgumentException("The expression must name a property, as in x => x.Name.", nameof(property));

            var fieldName = ObservableAsPropertyAttribute.HelperFieldName(propertyInfo.Name);
            var field = propertyInfo.DeclaringType.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic);
            if (field == null)
                throw new InvalidOperationException(
                    $"{propertyInfo.DeclaringType.FullName}.{propertyInfo.Name} has no helper field: it needs [ObservableAsProperty] and the ReactiveUI.Fody weaver.");

            (field.GetValue(source) as IDisposable)?.Dispose();
            var helper = item.ToProperty(source, propertyInfo.Name, default(TRet), false, null);
            field.SetValue(source, helper);
            return helper;
        }
    }
}
