// Stand-in for a phone: starts the Droid head's launcher activity on the console device of stubs/Android.
return Android.StandIn.Phone.Run(typeof(SolneVo.Droid.MainActivity).Assembly, System.Console.In, System.Console.Out);
