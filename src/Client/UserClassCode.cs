/*
 * Class code reply: the code plus result and message text.
 */
namespace Template.Client
{
    public class UserClassCode
    {
        public string classCode;
        public string result;
        public string message;
    }
}
