#!/bin/sh
# Builds sm_cig_pdf, lays out its run folder run/sm_cig_pdf and starts it under Mono.
# The program looks for its files as "<its folder>\NAME": on Linux that is one file, named so, beside the folder.
set -e
cd "$(dirname "$0")"
dotnet build src/sm_cig_pdf.csproj -o run/sm_cig_pdf
cd run/sm_cig_pdf
for name in CIG_orari.txt SM_CIG.srn iTextSharp.LGPLv2.Core.dll sm_cig.xls; do
    if [ -f "$name" ]; then cp "$name" "../sm_cig_pdf\\$name"; fi
done
LANG=it_IT.UTF-8 exec mono sm_cig_pdf.exe
