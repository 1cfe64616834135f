/*
 * Declares an empty component with no fields or behaviour.
 */
using Cyterix;

public class  StoreUITabPageDataComp : CyterixComponent
{
   
}
