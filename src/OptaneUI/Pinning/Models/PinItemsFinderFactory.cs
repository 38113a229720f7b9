/*
 * Returns one lazily created, shared PinItemsFinder through a replaceable factory. SetFactory
 * installs a subclass whose InternalGetInstance override decides what GetInstance returns, and a
 * null factory is ignored.
 */
using System;

namespace OptaneUI.Pinning.Models
{
    class PinItemsFinderFactory
    {
        /// <summary>
        /// Lazy's default thread-safe mode creates the finder only once, even under concurrent
        /// first access.
        /// </summary>
        private static readonly Lazy<PinItemsFinder> _objectInstance = new Lazy<PinItemsFinder>();
        private static PinItemsFinderFactory _factoryInstance = new PinItemsFinderFactory();

        public static void SetFactory(PinItemsFinderFactory factory)
        {
            if (factory == null)
            {
                return;
            }

            _factoryInstance = factory;
        }

        public static IPinItemsFinder GetInstance()
        {
            return _factoryInstance.InternalGetInstance();
        }

        protected virtual IPinItemsFinder InternalGetInstance()
        {
            return _objectInstance.Value;
        }
    }
}
