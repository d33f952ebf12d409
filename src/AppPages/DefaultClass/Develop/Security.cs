/*
 * Decides whether a new password is acceptable: not empty, at least eight characters, with an
 * upper-case letter and a digit, and not equal to the old password when case is ignored. Each
 * failed rule writes its condition text to the console and gives false.
 */
namespace ZentaRa.AppPages.DefaultClass.Develop
{
    public class Security
    {
        public bool CheckIfPasswordIsSafety(string password, string oldPassword)
        {
            int minimumChars = 8;

            if (!string.IsNullOrEmpty(password))
            {
                if (password.Length >= minimumChars)
                {
                    if (password.Any(char.IsUpper))
                    {
                        if (password.Any(char.IsDigit))
                        {
                            // Example: "Harvest1" against an old "harvest1" passes every earlier
                            // rule and fails here, since both lower-case to the same text. A null
                            // oldPassword makes ToLower throw, and nothing here catches it.
                            if (password.ToLower() != oldPassword.ToLower())
                            {
                                return true;
                            }
                            else
                            {
                                Console.WriteLine("password.ToLower() != oldPassword.ToLower()");
                            }
                        }
                        else
                        {
                            Console.WriteLine("password.Any(char.IsDigit)");
                        }
                    }
                    else
                    {
                        Console.WriteLine("password.Any(char.IsUpper)");
                    }
                }
                else
                {
                    Console.WriteLine("password.Length >= minimumChars");
                }
            }
            else
            {
                Console.WriteLine("string.IsNullOrEmpty(password) is false");
            }

            return false;
        }
    }
}
