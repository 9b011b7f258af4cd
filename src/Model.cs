/*
 * Plain data holders with public fields and no logic: a subway line record, a named point with
 * integer coordinates, and a local place with address, description and phone text.
 */
using System;

namespace NeverMap
{
    // 지하철
    public class SubwayLine
    {
        public int lid;
        public String name;
        public int count;
    }


    // 주소
    public class Address
    {
        public String name;
        public int x;
        public int y;

        /// <summary>
        /// Leaves name null and x, y zero until the fields are assigned.
        /// </summary>
        public Address()
        {
        }

        public Address(String name, int x, int y)
        {
            this.name = name;
            this.x = x;
            this.y = y;
        }
    }

    // 로컬
    public class Local
    {
        public String name;
        public int x;
        public int y;
        public String address;
        public String desc;
        public String phone;
    }
}
