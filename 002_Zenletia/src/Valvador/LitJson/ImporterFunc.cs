/*
 * Delegates that convert one value into another during JSON import, untyped and generic.
 */
using System;

namespace Valvador.LitJson
{
    internal delegate Object ImporterFunc(Object input);
	public delegate TValue ImporterFunc<TJson, TValue> (TJson input);
}
