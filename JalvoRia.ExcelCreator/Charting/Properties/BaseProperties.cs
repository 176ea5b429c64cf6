/*
 * Declares an empty internal class with no fields or methods.
 */
namespace JalvoRia.Charting.Properties {
	internal class BaseProperties {
	}
}
