/*
 * Holds an empty static type array, so no augmented types are listed.
 */
using System;

public class AugmentedTemplateTypes
{
	public static Type[] AugmentedTypesArray = new Type[]{
	};
}
