/*
 * Three DNP3 set choices with implicit values NORMAL=0, TRIP=1 and CLOSE=2.
 */
namespace RtuAdmin.App.Isagraf
{
    public enum Dnp3Set
    {
        NORMAL,
        TRIP,
        CLOSE
    }
}
