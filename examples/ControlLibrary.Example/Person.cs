/*
 * Item type of the example grids; its enum Role gets the enum column filter.
 */
namespace ControlLibrary.Example
{
    public enum Role
    {
        Developer,
        Tester,
        Manager
    }

    public class Person
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public Role Role { get; set; }
    }
}
