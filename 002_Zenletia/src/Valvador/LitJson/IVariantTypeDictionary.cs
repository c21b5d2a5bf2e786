/*
 * Lets a dictionary report the element type stored under a given key.
 */
using System;

namespace Valvador.LitJson
{
	public interface IVariantTypeDictionary
	{
		Type GetElementType(Object key);
	}
}
