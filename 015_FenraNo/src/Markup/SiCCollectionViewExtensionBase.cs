/*
 * Abstract base for markup extensions that build a SiCCollectionViewExpression. It holds the
 * Items, SearchPath, ValuePath and ReturnValue settings that the expression reads, and feeds the
 * items into the expression.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Markup
{
    public abstract class SiCCollectionViewExtensionBase : MarkupExtension
    {
        /// <summary>
        /// Subclasses construct the concrete expression; CreateExpression then attaches the items
        /// to it.
        /// </summary>
        internal abstract SiCCollectionViewExpression CreateExpressionOverrideable(IServiceProvider serviceProvider);

        public object Items { get; set; }

        public string SearchPath { get; set; }

        public string ValuePath { get; set; }

        public SiECollectionViewReturnValue ReturnValue { get; set; }

        /// <summary>
        /// Items may be a binding, which is bound onto ItemsSource so that source updates flow
        /// through. It may be a markup extension, which is resolved once with the same service
        /// provider. Any other value is assigned directly. Null, either before or after resolution,
        /// throws NullReferenceException.
        /// </summary>
        internal SiCCollectionViewExpression CreateExpression(IServiceProvider serviceProvider)
        {
            var items = Items;
            if (items == null)
            {
                throw new NullReferenceException(string.Format("{0}: Items is Null", GetType().FullName));
            }
            var itemsBinding = items as BindingBase;
            if (itemsBinding == null)
            {
                if (items is MarkupExtension ext)
                {
                    items = ext.ProvideValue(serviceProvider);
                }
                if (items == null)
                {
                    throw new NullReferenceException(string.Format("{0}: Items is Null", GetType().FullName));
                }
            }

            // The items are checked before the expression is created, so invalid input throws
            // without building one.
            var expression = CreateExpressionOverrideable(serviceProvider);
            if (itemsBinding != null)
            {
                BindingOperations.SetBinding(expression, SiCCollectionViewExpression.ItemsSourceProperty, itemsBinding);
            }
            else
            {
                expression.ItemsSource = items;
            }
            return expression;
        }
    }
}
