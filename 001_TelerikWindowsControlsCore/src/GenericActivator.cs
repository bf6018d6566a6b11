namespace Telerik.Windows.Controls.Core
{
	using System;
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// A convenience class which provides the ability to create instances of generic types whose
	/// type is determined dynamically using <see cref="Type"/> objects.
	/// </summary>
	/// <typeparam name="TResult">The return type of the activation process.</typeparam>
	internal class GenericActivator<TResult>
	{
		/// <summary>
		/// This method creates an instance of the generic type passed via the genericType
		/// parameter. The type of the generic type is determined by the genericParameter
		/// parameter.
		/// </summary>
		/// <param name="genericType">The generic type to be instantiaed.</param>
		/// <param name="genericParameter">The Type that determines the type of <paramref name="genericType"/>.</param>
		/// <param name="constructorArguments">The arguments to be passed to the constructor of <paramref name="genericType"/>.</param>
		/// <returns>TResult object.</returns>
		internal static TResult CreateInstance(Type genericType, Type genericParameter, params object[] constructorArguments)
		{
			Type instanceType = genericType.MakeGenericType(genericParameter);
			return (TResult)Activator.CreateInstance(instanceType, constructorArguments);
		}
	}
}
