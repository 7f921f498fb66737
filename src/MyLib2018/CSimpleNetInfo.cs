/*
 * Holds a chosen adapter's description, which GetLocalMAC matches, and its IP.
 */
namespace MyLib2018
{
  public   class CSimpleNetInfo
    {
        public string Description;

        public string IPStr;


    }
}
