/*
 * Dictionary key pairing an x-axis mapping instance id with a composite session container
 * identifier, compared by value. Two keys are equal only when both parts are equal. The == and !=
 * operators route through the static object.Equals, so two nulls compare equal and a single null
 * compares unequal, without a null dereference.
 */
using System;
using RENVINIX.Atlas.Api.Core.Sessions;

namespace RENVINIX.Atlas.Platform.AxisMapping
{
    internal sealed class XAxisMappingInstanceKey
    {
        public XAxisMappingInstanceKey(Guid xAxisMappingInstanceId, CompositeSessionContainerIdentifier compositeSessionContainerControllerInstanceId)
        {
            this.XAxisMappingInstanceId = xAxisMappingInstanceId;
            this.CompositeSessionContainerControllerInstanceId = compositeSessionContainerControllerInstanceId;
        }

        public CompositeSessionContainerIdentifier CompositeSessionContainerControllerInstanceId { get; private set; }

        public Guid XAxisMappingInstanceId { get; private set; }

        public static bool operator ==(XAxisMappingInstanceKey left, XAxisMappingInstanceKey right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(XAxisMappingInstanceKey left, XAxisMappingInstanceKey right)
        {
            return !Equals(left, right);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // The type test keeps the private typed Equals from ever receiving null or a foreign
            // type.
            return obj is XAxisMappingInstanceKey && Equals((XAxisMappingInstanceKey)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying one hash before the XOR keeps equal component hashes from cancelling
                // to zero; unchecked lets the product wrap instead of throwing in checked builds.
                return (CompositeSessionContainerControllerInstanceId.GetHashCode() * 397) ^ XAxisMappingInstanceId.GetHashCode();
            }
        }

        private bool Equals(XAxisMappingInstanceKey other)
        {
            return CompositeSessionContainerControllerInstanceId.Equals(other.CompositeSessionContainerControllerInstanceId) && XAxisMappingInstanceId.Equals(other.XAxisMappingInstanceId);
        }
    }
}
