using System;
using UnityEngine;

namespace Cyterix
{
    /// <summary>
    /// Finds the factory of a widget type by the type's full name ("Cyterix.Button" is made by
    /// Cyterix.ButtonFactory). A widget with no factory of its own (Panel, ...) is made by the
    /// base WidgetFactory with the widget component added. Factories are made once and kept.
    /// </summary>
    public class WidgetFactoryService : InstanceService<WidgetFactoryService>
    {
        /// <summary>
        /// The base object of WidgetFactory plus one widget component.
        /// </summary>
        private class ComponentFactory : WidgetFactory
        {
            private Type mWidgetType;

            public ComponentFactory(Type widgetType)
            {
                mWidgetType = widgetType;
            }

            public override GameObject Create()
            {
                GameObject widget = base.Create();
                widget.AddComponent(mWidgetType);
                return widget;
            }
        }

        private CyterixSTL.Dictionary<string, WidgetFactory> mFactories = new CyterixSTL.Dictionary<string, WidgetFactory>();

        /// <summary>
        /// Null when no widget type has that name.
        /// </summary>
        public WidgetFactory GetFactory(string typeName)
        {
            WidgetFactory factory;
            if (mFactories.TryGetValue(typeName, out factory))
                return factory;

            Type factoryType = FindType(typeName + "Factory");
            if (factoryType != null && typeof(WidgetFactory).IsAssignableFrom(factoryType))
            {
                factory = (WidgetFactory)Activator.CreateInstance(factoryType);
            }
            else
            {
                Type widgetType = FindType(typeName);
                if (widgetType == null || !typeof(BaseUI).IsAssignableFrom(widgetType))
                    return null;
                factory = new ComponentFactory(widgetType);
            }
            mFactories.Add(typeName, factory);
            return factory;
        }

        private static Type FindType(string typeName)
        {
            Type type = Type.GetType(typeName);
            if (type == null)
                type = typeof(WidgetFactory).Assembly.GetType(typeName);
            return type;
        }
    }
}
