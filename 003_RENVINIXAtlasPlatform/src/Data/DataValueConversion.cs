/*
 * Pairs a display format string with a value transform, built only through the two Create
 * factories. The overload that takes an input type gets a pass-through transform from the
 * provider, and the constructor rejects a null transform with ArgumentNullException.
 */
using RENVINIX.Atlas.Platform.Interfaces;

namespace RENVINIX.Atlas.Platform.Data;

internal class DataValueConversion : IDataValueConversion
{
	private DataValueConversion(string format, IDataValueTransform dataValueTransform)
	{
		if (dataValueTransform == null)
		{
			throw new ArgumentNullException(nameof(dataValueTransform), "Data value transform cannot be null");
		}

		Format = format;
		Transform = dataValueTransform;
	}

	public string Format { get; }

	public IDataValueTransform Transform { get; }

	internal static DataValueConversion Create(string format, TransformInputType transformInputType)
	{
		return new DataValueConversion(format, PassThroughDataValueTransformProvider.GetInstanceFor(transformInputType));
	}

	internal static DataValueConversion Create(string format, IDataValueTransform dataValueTransform)
	{
		return new DataValueConversion(format, dataValueTransform);
	}
}
