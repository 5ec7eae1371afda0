/*
 * Names a kind of test and compares instances by that name alone, so separate instances with the
 * same name are equal and hash alike.
 */
namespace FipApp.TestFlow
{
    class TestType
    {
        public TestType(string name)
        {
            Name = name;
        }
        public string Name { get; private set; }

        protected bool Equals(TestType other)
        {
            return string.Equals(Name, other.Name);
        }
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // The exact runtime type must match, so a subclass instance with the same name is
            // never equal to a base instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((TestType) obj);
        }

        /// <summary>
        /// A null name hashes to 0, and string.Equals treats two null names as equal, so the hash
        /// stays consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return Name?.GetHashCode() ?? 0;
        }
    }
}
