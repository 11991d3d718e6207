// A plain stand-in for SharePoint 2010's server object model and User Profile service, which no
// registry serves: only what HelloWP.cs calls, plus what a host needs to set up a request.
using System;
using System.Collections.Generic;
using System.Web;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// The request's context; the host sets Current as SharePoint does for each request.
    /// </summary>
    public class SPContext
    {
        /// <summary>
        /// Creates the context of a request to the given web.
        /// </summary>
        public SPContext(SPWeb web)
        {
            Web = web;
        }

        /// <summary>
        /// The context of the current request, null outside one.
        /// </summary>
        public static SPContext Current { get; set; }

        /// <summary>
        /// The web the request is for.
        /// </summary>
        public SPWeb Web { get; private set; }
    }

    /// <summary>
    /// A site collection.
    /// </summary>
    public class SPSite : IDisposable
    {
        /// <summary>
        /// Opens the site collection at the given url.
        /// </summary>
        public SPSite(string url)
        {
            RootWeb = new SPWeb(url, this);
        }

        /// <summary>
        /// The top web of the site collection.
        /// </summary>
        public SPWeb RootWeb { get; private set; }

        /// <summary>
        /// Closes the site collection.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A web of a site collection.
    /// </summary>
    public class SPWeb
    {
        internal SPWeb(string url, SPSite site)
        {
            Url = url;
            Site = site;
        }

        /// <summary>
        /// The web's title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The web's url.
        /// </summary>
        public string Url { get; private set; }

        /// <summary>
        /// The site collection the web belongs to.
        /// </summary>
        public SPSite Site { get; private set; }

        /// <summary>
        /// The signed-in user, null for an anonymous visitor.
        /// </summary>
        public SPUser CurrentUser { get; set; }
    }

    /// <summary>
    /// A user of a web.
    /// </summary>
    public class SPUser
    {
        /// <summary>
        /// Creates a user with its account and display name.
        /// </summary>
        public SPUser(string loginName, string name)
        {
            LoginName = loginName;
            Name = name;
        }

        /// <summary>
        /// The user's account, such as DOMAIN\user.
        /// </summary>
        public string LoginName { get; private set; }

        /// <summary>
        /// The user's display name.
        /// </summary>
        public string Name { get; private set; }
    }

    /// <summary>
    /// Runs code with the rights of the application pool.
    /// </summary>
    public static class SPSecurity
    {
        /// <summary>
        /// Code to run elevated.
        /// </summary>
        public delegate void CodeToRunElevated();

        /// <summary>
        /// Runs the code.
        /// </summary>
        public static void RunWithElevatedPrivileges(CodeToRunElevated code)
        {
            // This runs the code as the caller with no change of rights, unlike SharePoint, which
            // runs it as the application pool account.
            code();
        }
    }

    /// <summary>
    /// The service applications a site collection is connected to.
    /// </summary>
    public class SPServiceContext
    {
        /// <summary>
        /// Gets the service context of a site collection.
        /// </summary>
        public static SPServiceContext GetContext(SPSite site)
        {
            // The site is ignored and every call gives a new, empty context, unlike SharePoint,
            // which gives the site's own context.
            return new SPServiceContext();
        }
    }
}

namespace Microsoft.SharePoint.Utilities
{
    /// <summary>
    /// HTML helpers.
    /// </summary>
    public static class SPHttpUtility
    {
        /// <summary>
        /// Encodes text for HTML.
        /// </summary>
        public static string HtmlEncode(string value)
        {
            return HttpUtility.HtmlEncode(value);
        }
    }
}

namespace Microsoft.SharePoint.Security
{
    // HelloWP.cs imports this namespace and uses none of its types.
    internal static class NamespacePlaceholder
    {
    }
}

namespace Microsoft.SharePoint.Administration
{
    // HelloWP.cs imports this namespace and uses none of its types.
    internal static class NamespacePlaceholder
    {
    }
}

namespace Microsoft.SharePoint.WebControls
{
    // HelloWP.cs imports this namespace and uses none of its types.
    internal static class NamespacePlaceholder
    {
    }
}

namespace Microsoft.Office.Server.UserProfiles
{
    using Microsoft.SharePoint;

    /// <summary>
    /// The user profiles of the farm.
    /// </summary>
    public class UserProfileManager
    {
        /// <summary>
        /// There is one in-memory store for the whole process, matched case-insensitively by
        /// account, unlike SharePoint's persistent profile store.
        /// </summary>
        private static readonly Dictionary<string, UserProfile> _profiles =
            new Dictionary<string, UserProfile>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Opens the profile store for a service context.
        /// </summary>
        public UserProfileManager(SPServiceContext context)
        {
        }

        /// <summary>
        /// Tells whether the account has a profile.
        /// </summary>
        public bool UserExists(string accountName)
        {
            return _profiles.ContainsKey(accountName);
        }

        /// <summary>
        /// Creates the account's profile.
        /// </summary>
        public UserProfile CreateUserProfile(string accountName, string preferredName)
        {
            UserProfile profile = new UserProfile();
            profile["PreferredName"].Value = preferredName;
            _profiles.Add(accountName, profile);
            return profile;
        }

        /// <summary>
        /// Gets the account's profile.
        /// </summary>
        public UserProfile GetUserProfile(string accountName)
        {
            return _profiles[accountName];
        }
    }

    /// <summary>
    /// A user's profile: its properties by name.
    /// </summary>
    public class UserProfile
    {
        private readonly Dictionary<string, UserProfileValue> _properties = new Dictionary<string, UserProfileValue>();

        /// <summary>
        /// The value of a property; its Value is null while the property was never set.
        /// </summary>
        public UserProfileValue this[string propertyName]
        {
            get
            {
                UserProfileValue value;
                if (!_properties.TryGetValue(propertyName, out value))
                {
                    value = new UserProfileValue();
                    _properties.Add(propertyName, value);
                }
                return value;
            }
        }
    }

    /// <summary>
    /// Holds the value of a profile property.
    /// </summary>
    public class UserProfileValue
    {
        /// <summary>
        /// The property's value.
        /// </summary>
        public object Value { get; set; }
    }
}
