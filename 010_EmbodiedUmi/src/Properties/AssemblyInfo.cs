[assembly: System.Runtime.InteropServices.Guid("35cdc39f-ab3e-408a-9ad2-e4cd133c8a03")]
