/*
 * Declares storage for login data: user name, password, a remember value and company ID are set
 * together and read back as one string array, so the company ID returns as text. The
 * Authentication object is stored separately.
 */
using System;
using ESAnywhere.ESProperties;
using ESAnywhere.Models;

namespace ESAnywhere.Controls
{
    public interface ISharedPreference
    {
		void SetPreference(String UserName, String Password, String rem, int compID);

        void SetUserName(String UserName);

		String[] GetPreference();

        String GetUserName();

        void SetLogInDetails(Authentication authenticate);

        Authentication GetLogInDetails();

    }
}
