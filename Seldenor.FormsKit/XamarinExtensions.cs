namespace Seldenor.FormsKit
{
	using System;
	using Xamarin.Forms;

    /// <summary>
    /// Provides some helpful extensions to make cross-platform Xamarin development simpler
    /// </summary>
    public static class XamarinExtensions
	{
        /// <summary>
        /// Chooses between values depending on the current Platform
        /// </summary>
        /// <typeparam name="T">Type of the values</typeparam>
        /// <param name="ignored">Anything will work here, it's discarded</param>
        /// <param name="iOS">Value to use on iOS</param>
        /// <param name="Android">Value to use on Android</param>
        /// <returns><paramref name="iOS"/> or <paramref name="Android"/> depending on platform</returns>
		public static T OnPlatform<T>(this object ignored, T iOS, T Android)
		{
			// Device.iOS and Device.Android are constants, which is what lets them serve as case
			// labels here.
			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
					return iOS;
				case Device.Android:
					return Android;
				default:
					// Any other RuntimePlatform string throws rather than falling back to either
					// value, so callers on other platforms must not use this.
					throw new InvalidOperationException("Platform " + Device.RuntimePlatform + " is not supported");
			}
		}

        /// <summary>
        /// Chooses between values depending on whether the user is on a phone or tablet
        /// </summary>
        /// <typeparam name="T">Type of the values</typeparam>
        /// <param name="ignored">Anything will work here, it's discarded</param>
        /// <param name="phone">Value to use if the user is using a phone</param>
        /// <param name="tablet">Value to use if the user is using a tablet</param>
        /// <returns><paramref name="phone"/> or <paramref name="tablet"/> depending on if they are using a phone or tablet</returns>
		public static T OnIdiom<T>(this object ignored, T phone, T tablet)
		{
			switch (Device.Idiom)
			{
				case TargetIdiom.Phone:
					return phone;
				case TargetIdiom.Tablet:
					return tablet;
				default:
					// Desktop, TV, Watch and Unsupported idioms all throw here, while IsPhone and
					// IsTablet simply return false for them.
					throw new InvalidOperationException(string.Format("Idiom {0} is not supported", Device.Idiom));
			}
		}

        /// <summary>
        /// Determines if the user is on iOS
        /// </summary>
        /// <param name="ignored">Anything will work here, it's discarded</param>
        /// <returns>True if the user is on iOS</returns>
		public static bool IsiOS(this object ignored)
		{
			// Exact string comparison, so only the value equal to Device.iOS counts.
			return Device.RuntimePlatform == Device.iOS;
		}

        /// <summary>
        /// Determines if the user is on Android
        /// </summary>
        /// <param name="ignored">Anything will work here, it's discarded</param>
        /// <returns>True if the user is on Android</returns>
		public static bool IsAndroid(this object ignored)
		{
			return Device.RuntimePlatform == Device.Android;
		}

        /// <summary>
        /// Determines if the user is using a phone
        /// </summary>
        /// <param name="ignored">Anything will work here, it's discarded</param>
        /// <returns>True if the user is using a phone, and false otherwise</returns>
		public static bool IsPhone(this object ignored)
		{
			return Device.Idiom == TargetIdiom.Phone;
		}

        /// <summary>
        /// Determines if the user is using an iPhone
        /// </summary>
        /// <param name="ignored">Anything will work here, it's discarded</param>
        /// <returns>True if the user is on iOS on a phone, and false otherwise</returns>
		public static bool IsiPhone(this object ignored)
		{
			// Both conditions are needed: an iPad fails the idiom test, and an Android phone fails
			// the platform test.
			return Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Phone;
		}

        /// <summary>
        /// Determines if the user is using a tablet
        /// </summary>
        /// <param name="ignored">Anything will work here, it's discarded</param>
        /// <returns>True if the user is using a tablet, and false otherwise</returns>
		public static bool IsTablet(this object ignored)
		{
			return Device.Idiom == TargetIdiom.Tablet;
		}

        /// <summary>
        /// Gets the first parent element of a certain type
        /// </summary>
        /// <typeparam name="T">Type of the element to look for</typeparam>
        /// <param name="self">The element to start searching from</param>
        /// <returns>The first parent as type <typeparamref name="T"/> found when traversing up the <see cref="Element.Parent"/> chain, and null if none can be found</returns>
		public static T GetParentElement<T>(this Element self) where T : Element
		{
			// Null covers both a null receiver and running off the top of the chain; default(T) is
			// null because T is constrained to Element.
			if (self == null)
				return default(T);
			// Only ancestors are tested, never self, so a T calling GetParentElement<T> still
			// returns its nearest T parent, not itself.
			if (self.Parent is T)
				return (T)self.Parent;

			// Recursion climbs one Parent per call and ends when a null Parent reaches the null
			// check; a chain of depth n makes n nested calls, so very deep trees deepen the stack.
			return GetParentElement<T>(self.Parent);
		}
	}
}
